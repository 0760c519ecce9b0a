"""Writes the placeholder .xnb files of Content/ (MonoGame DesktopGL format): blank textures,
sprite-sheet maps (Dictionary<string, Rectangle>) and pass-through effects.
Usage as a module: texture(path, w, h, rgba), sprite_map(path, {name: (x, y, w, h)}),
effect(path, params) with params a list of (name, kind), kind in float, float2, float3, float4, texture."""
import os, struct, zlib

def _7bit(n):
    out = bytearray()
    while n >= 0x80:
        out.append((n & 0x7F) | 0x80); n >>= 7
    out.append(n)
    return bytes(out)

def _str(s):
    b = s.encode('utf-8')
    return _7bit(len(b)) + b

def _xnb(path, readers, body):
    data = _7bit(len(readers)) + b''.join(_str(r) + struct.pack('<i', 0) for r in readers)
    data += _7bit(0) + _7bit(1) + body  # no shared resources; primary object uses reader 1
    os.makedirs(os.path.dirname(path) or '.', exist_ok=True)
    with open(path, 'wb') as f:
        f.write(b'XNBd' + bytes([5, 0]) + struct.pack('<I', 10 + len(data)) + data)

def texture(path, w=1, h=1, rgba=(0, 0, 0, 0), cells=()):
    """A flat-colour texture; cells lists ((x, y, w, h), rgba) regions painted over it."""
    pixels = bytearray(bytes(rgba) * (w * h))
    for (cx, cy, cw, ch), c in cells:
        for y in range(cy, cy + ch):
            pixels[4 * (y * w + cx):4 * (y * w + cx + cw)] = bytes(c) * cw
    pixels = bytes(pixels)
    body = struct.pack('<iIIiI', 0, w, h, 1, len(pixels)) + pixels
    _xnb(path, ['Microsoft.Xna.Framework.Content.Texture2DReader'], body)

def sprite_map(path, rects):
    readers = ['Microsoft.Xna.Framework.Content.DictionaryReader`2[[System.String, mscorlib],[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]',
               'Microsoft.Xna.Framework.Content.StringReader',
               'Microsoft.Xna.Framework.Content.RectangleReader']
    body = struct.pack('<i', len(rects))
    for name, r in rects.items():
        body += _7bit(2) + _str(name) + struct.pack('<iiii', *r)
    _xnb(path, readers, body)

def effect(path, params):
    """An effect whose single pass sets no shader, so SpriteBatch's own shaders draw unchanged;
    it declares the parameters the code sets."""
    sig = b'MGFX'
    key = zlib.crc32(path.encode()) & 0x7FFFFFFF
    e = struct.pack('<i', 0) + struct.pack('<i', 0)  # no constant buffers, no shaders
    e += struct.pack('<i', len(params))
    for name, kind in params:
        cls, typ, rows, cols = {'float': (0, 3, 1, 1), 'float2': (1, 3, 1, 2), 'float3': (1, 3, 1, 3), 'float4': (1, 3, 1, 4),
                           'texture': (3, 7, 0, 0)}[kind]
        e += bytes([cls, typ]) + _str(name) + _str('') + struct.pack('<i', 0) + bytes([rows, cols])
        e += struct.pack('<ii', 0, 0) + (struct.pack('<f', 0.0) * (rows * cols) if kind != 'texture' else b'')
    e += struct.pack('<i', 1) + _str('Technique1') + struct.pack('<i', 0)
    e += struct.pack('<i', 1) + _str('Pass1') + struct.pack('<i', 0) + struct.pack('<ii', -1, -1) + bytes([0, 0, 0])
    code = sig + bytes([10, 0]) + struct.pack('<i', key) + e + sig
    _xnb(path, ['Microsoft.Xna.Framework.Content.EffectReader'], struct.pack('<i', len(code)) + code)

def particle_effect(path, xml):
    """A ProjectMercury effect for the stub's reader: one string of effect XML."""
    _xnb(path, ['ProjectMercury.ParticleEffectReader, Stubs'], _str(xml))
