"""Makes the generated placeholders of Content/ (see README): run from the repo root.
Textures and sprite-sheet maps are named by the string literals of src/: every texture path the code
loads gets a blank texture, and every sprite-sheet map holds every sprite-like literal of the code
(plus the names the data files use), all pointing at the sheet's top-left 32x32 cell. Spriter .scml,
Demina .anim and .tdict files get the animation and sprite names the code plays and looks up."""
import glob, os, re, struct, sys, zlib
sys.path.insert(0, 'tools')
import xnb

EFFECTS = {
    'FX/ps_blendmode_softlight': [('alpha', 'float'), ('blend', 'texture'), ('desaturation', 'float')],
    'FX/OpticalCamo': [('ratio', 'float2'), ('posOffset', 'float2')],
    'FX/BrightnessAndContrast': [('Brightness', 'float'), ('Contrast', 'float')],
    'FX/Grayscale': [('Grayscale', 'float'), ('R', 'float'), ('G', 'float'), ('B', 'float'), ('HueAmount', 'float')],
    'FX/Hologram': [],
    'FX/Hologram2': [],
    'FX/Color': [('ToColor', 'float4')],
    'FX/Explosion': [('params', 'float3'), ('aspect', 'float'), ('scale', 'float'), ('time', 'float'), ('center', 'float2')],
}

for name, params in EFFECTS.items():
    xnb.effect('Content/' + name + '.xnb', params)

sources = {}
for path in glob.glob('src/**/*.cs', recursive=True):
    with open(path, encoding='utf-8-sig', errors='replace') as f:
        sources[path] = f.read()
literals = {n for t in sources.values() for n in re.findall(r'"([^"\\\n]*)"', t)}

# Sprite names the data files (Content/XML, Content/Runtime) use.
data_names = set()
for path in glob.glob('Content/XML/*.xml') + glob.glob('Content/Runtime/**/*.json', recursive=True):
    with open(path, encoding='utf-8-sig') as f:
        data_names.update(re.findall(r'(?:[Ii]mage[A-Za-z]*|[Tt]exture[A-Za-z]*|[Ss]prite[A-Za-z]*|fringe[A-Za-z]*)"?\s*[=:>]\s*"?([A-Za-z][\w\-]*)', f.read()))

# Tree sprites NewTree builds as "tree_" + species + part.
data_names.update('tree_%s_%s' % (t.lower(), p) for t in re.search(r'enum TreeSpecies\s*\{([^}]*)\}', ''.join(sources.values())).group(1).replace(',', ' ').split()
                  for p in ('base', 'largebase', 'trunk', 'canopy'))
data_names.update('heph_signage_%d' % i for i in range(10))  # SP_Signage's "heph_signage_" + index

keys = sorted(n for n in literals | data_names if re.fullmatch(r'[A-Za-z][\w\-]*(?: [\w\-]+)?', n) and re.search('[a-z]', n))
keys.append('LED')  # MaterialLED's sprite key is upper case
cell = (0, 0, 32, 32)
maps = {n for n in literals if re.fullmatch(r'SpriteSheets/(?!Animations/)[\w/]+(Map|Dict)', n)}
maps |= {'SpriteSheets/Biomes/bgDefaultTextureMap', 'SpriteSheets/Biomes/woodlandBackgroundMap'}
# The beam strip Graphics.DrawLaser stretches (beams, the Selection Tool's rectangle) is a visible cell of its own.
LASER = ('SpriteSheets/EffectsSpriteSheet', 'laser', (32, 0, 32, 32), (255, 255, 255, 255))
for m in sorted(maps):
    xnb.sprite_map('Content/' + m + '.xnb', {k: LASER[2] if (m, k) == (LASER[0] + 'Map', LASER[1]) else cell for k in keys})

CONTAINER_GUMPS = re.findall(r'<textureName>([^<]+)<', open('Content/XML/ContainerGumpData.xml').read())
textures = {n for n in literals if re.fullmatch(r'(Sprites|SpriteSheets|Cursors|Decals)/[\w/]+', n) and not re.search('(Map|Dict)$', n)}
textures |= {'UISpriteSheet', 'circularGradient', 'entitySpriteSheet', 'gradient', 'greenpixel', 'tilesheet',
             'water_anim_sheet', 'FX/perlin', 'SpriteSheets/Biomes/woodlandBackground'}
textures |= {'Sprites/ContainerGumps/' + n for n in CONTAINER_GUMPS + ['simple_inventory_primary_clean', 'simple_inventory_secondary_clean']}
COLOURS = [('Cursors/', (230, 230, 230, 255)), ('Sprites/Background/', (12, 12, 24, 255)), ('Sprites/Gumps/', (60, 64, 72, 230)),
           ('Sprites/ContainerGumps/', (60, 64, 72, 230)), ('SpriteSheets/Gumps/', (60, 64, 72, 230)),
           ('SpriteSheets/hud', (80, 90, 100, 255)), ('SpriteSheets/tile', (110, 84, 60, 255)), ('SpriteSheets/ore', (140, 140, 150, 255)),
           ('SpriteSheets/Inventory', (170, 170, 170, 255)), ('SpriteSheets/UI', (60, 64, 72, 230)), ('UISpriteSheet', (60, 64, 72, 230)),
           ('Sprites/whiteSquare', (255, 255, 255, 255)), ('Sprites/blackSquare', (0, 0, 0, 255)), ('Sprites/red', (255, 0, 0, 255)),
           ('greenpixel', (0, 255, 0, 255)), ('Sprites/fade', (0, 0, 0, 255))]
# Windows (gumps) likewise: room for the slots, buttons and text areas of their own layout.
GUMPS = {'bestiary': (700, 430), 'bestiary_datapad': (700, 430), 'gump_build_new': (470, 360), 'gump_campfire': (290, 270),
         'gump_crafting_new': (650, 410), 'gump_cybernetics_base_male': (640, 460), 'gump_datapad': (430, 250),
         'gump_dyeBasin_base': (320, 300), 'gump_equipment': (290, 360), 'gump_equipment_base_male': (640, 460),
         'gump_generic_power_socket': (200, 170), 'gump_heatSink_brace': (200, 200), 'gump_material_grinder': (290, 290),
         'gump_meg_base': (750, 520), 'gump_meg_tool_tweaked_test': (310, 330), 'gump_pioneer_generator': (400, 450),
         'gump_refinement_bake': (290, 300), 'gump_refinement_smelt': (370, 290), 'gump_rune': (206, 210), 'gump_runeWIP': (206, 210),
         'gump_runeWIP_overlay': (206, 210), 'gump_steel_miniturret_buttontest_withoutbattery': (200, 180),
         'gump_tinkering_table': (380, 270), 'helpMenuGump': (710, 420), 'largemap_placeholder': (520, 360),
         'minimap_underlay': (174, 174), 'xenite_refinery_gumpWIP': (370, 310)}
for t in sorted(textures):
    colour = next((c for p, c in COLOURS if t.startswith(p)), (0, 0, 0, 0))
    size = 16 if t.startswith('Cursors/') else 1 if t in ('greenpixel', 'Sprites/whiteSquare', 'Sprites/blackSquare', 'Sprites/red') else 64
    # Container windows take their size from their texture: room for the item grid and, for the
    # backpack, the pouch buttons Inventory places around it.
    # The xenite artifact window reaches to its dials (x 236-504), Capsule slot (480-530) and Bind button (y 300-332).
    w, h = {'Sprites/ContainerGumps/backpack': (480, 460), 'Sprites/ContainerGumps/simple_inventory_primary_clean': (450, 420),
            'Sprites/ContainerGumps/xenite_artifact_gump': (550, 350)}.get(
        t, (290, 280) if t.startswith('Sprites/ContainerGumps/') else GUMPS.get(t[14:], (size, size)) if t.startswith('Sprites/Gumps/') else (size, size))
    xnb.texture('Content/' + t + '.xnb', w, h, colour, [LASER[2:]] if t == LASER[0] else [])

# Particle effects the code triggers: one small fading cone of grey specks each.
PFX = ('<ParticleEffect Name="%s"><ConeEmitter Budget="16" Term="0.5" ReleaseQuantity="2" ReleaseSpeed="40 20" ReleaseScale="4 2" '
       'ReleaseColour="0.8 0.8 0.8" ReleaseRotation="0 3.14" Direction="-1.57" ConeAngle="1" MinimumTriggerPeriod="0" '
       'BlendMode="Alpha" ParticleTextureAssetName="speck"><OpacityInterpolator2 InitialOpacity="1" FinalOpacity="0" /></ConeEmitter></ParticleEffect>')
for n in sorted(n for n in literals if re.fullmatch(r'ParticleEffects/(?!particles/)[\w/]+', n)):
    xnb.particle_effect('Content/' + n + '.xnb', PFX % n.split('/')[-1])
xnb.texture('Content/ParticleEffects/particles/speck.xnb', 4, 4, (220, 220, 220, 255))

def png(path, w=16, h=16, rgba=(0, 0, 0, 0)):
    """A flat-colour RGBA PNG (the runtime art under Content/Runtime/Base/)."""
    chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xFFFFFFFF)
    raw = b''.join(b'\0' + bytes(rgba) * w for _ in range(h))
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
                + chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))

MOB = 'idle walk death flinch '
SCML = {  # .scml path under Content/ -> the animation names the code plays on it
    'Spriter/Creatures/RuinsHound/ruinsHound': MOB + 'flash_core horn_attack prep_run rear_up run_attack_impact sleep',
    'Spriter/Creatures/XenostoneColossus/xenostoneColossus': MOB + 'melee_atk0',
    'Spriter/Creatures/SmallParasite/smallParasite': MOB + 'attack slither',
    'Spriter/Creatures/SmallParasite/Tendril/parasiteTendril': 'idle slap whip',
    'Spriter/Creatures/PodFruit/podFruit': MOB + 'death_natural deploy deployed retract retracted spit_downward spit_forward spit_upward',
    'Spriter/Xenoid/XenoidTotem/xenoidTotem': MOB + 'emerge retract single_action',
    'Spriter/GGTest/dingus': MOB,
    'Spriter/BuffMechingtonMk2/buffMechingtonMk2': MOB + 'chargeUp charge_release close_vent_chest dead fire jump_jet land lay_egg '
        'open_vent_chest open_vent_head open_vent_tail roost stagger_chest charge_buildUp fall hover stagger_head stagger_tail walk_2x '
        'melee_scratch peck_ground melee_peck_windup explosive_peck',
    'Spriter/BuffMechingtonMk2/bmw_wingbeam_scml': 'idle fire',
    'Spriter/Structures/Environmental/LivingXenostone/livingXenostone': 'idle homeward',
    'Spriter/Structures/Environmental/XenostoneFuelStalk/xenostoneFuelStalk': 'charged depleted destroyed',
    'Runtime/Base/Spriter/plant': 'idle stump disturb fall_left fall_right',
    'Runtime/Base/Spriter/fx': 'play',
}
# One-shot animations (the code plays them once and acts on their Spriter event, raised as it ends; a
# transition into an animation starts it at the progress of the one before):
# path -> {animation: event}.
SCML_ONCE = {'Spriter/BuffMechingtonMk2/buffMechingtonMk2': {'lay_egg': 'LayEgg'}}
# A creature's placeholder art is a plain visible box (as the player's body is), so it can be seen in play.
CREATURE_RGBA = (170, 70, 60, 255)
for path, anims in SCML.items():
    full = 'Content/' + path + '.scml'
    png(os.path.join(os.path.dirname(full), 'blank.png'), rgba=CREATURE_RGBA if re.match('Spriter/(Creatures|Xenoid|BuffMechingtonMk2|GGTest)/', path) else (0, 0, 0, 0))
    once = SCML_ONCE.get(path, {})
    # A creature's body stands on its feet at the size its code gives it ("path", width, height), so a
    # bite or a blade finds it where it is drawn, not in a 16x16 box under its feet.
    size = next((m for t in sources.values() for m in [re.search(r'"%s", (\d+), (\d+)' % path, t)] if m), None)
    body = ' pivot_x="0.5" pivot_y="0" scale_x="%g" scale_y="%g"' % (int(size[1]) / 16, int(size[2]) / 16) if size else ''
    # Each key has a root bone, as every Spriter rig has (burning picks a random bone ref of the first key).
    a = ''.join('<animation id="%d" name="%s" length="500"%s><mainline><key id="0"><bone_ref id="0" timeline="1" key="0"/>'
                '<object_ref id="0" timeline="0" key="0" z_index="0"/></key></mainline>'
                '<timeline id="0" name="body"><key id="0"><object folder="0" file="0"%s/></key></timeline>'
                '<timeline id="1" name="root" object_type="bone"><key id="0"><bone x="0" y="0"/></key></timeline>%s</animation>\n'
                % ((i, n, ' looping="false"', body, '<eventline id="0" name="%s"><key id="0" time="500"/></eventline>' % once[n]) if n in once else (i, n, '', body, ''))
                for i, n in enumerate(anims.split()))
    with open(full, 'w') as f:
        f.write('<spriter_data><folder id="0"><file id="0" name="blank.png" width="16" height="16"/></folder><tag_list/><atlas/>\n'
                '<entity id="0" name="%s">\n%s</entity></spriter_data>\n' % (os.path.basename(path), a))

# Demina animations (.anim) and texture dictionaries (.tdict) under Content/Runtime/Base/, for every path the
# code names (string constants of the same file resolved): one blank-textured bone per animation.
anims, tdicts, held, own, aimed, ahead, named, blade = set(), {}, set(), {}, {}, {}, {}, {}
for src, text in sources.items():
    consts = dict(re.findall(r'(\w+)\s*=\s*@?"([^"]*)"', text))
    for arg in re.findall(r'GetAnimation\s*\(([^()]*?)\)', text):
        parts = [p.strip() for p in arg.split('+')]
        vals = [p.lstrip('@')[1:-1] if p.lstrip('@').startswith('"') else consts.get(p.split('.')[-1]) for p in parts]
        if all(v is not None for v in vals) and ''.join(vals).strip():
            anims.add(''.join(vals).replace('\\', '/'))
            # A held item's animations pose the player's arms, so they carry the player's bones.
            if re.search(r'HeldItems|Items/(Weapons|Consumables)', src.replace(os.sep, '/')):
                held.add(''.join(vals).replace('\\', '/'))
                # and the item's own bones (in the front hand), the names its file gives its *BoneName fields or asks the position of.
                own.setdefault(''.join(vals).replace('\\', '/'), set()).update(re.findall(r'\w*[Bb]one\w*\s*=\s*"(\w+)"', text))
                aimed.setdefault(''.join(vals).replace('\\', '/'), set()).update(re.findall(r'GetGlobalBonePosition\(\w+, "(\w+)"', text))
            # A creature's melee bones (AddBoneCollisionPoint), thrust out ahead of it (rigs face left) at chest height.
            ahead.setdefault(''.join(vals).replace('\\', '/'), set()).update(re.findall(r'AddBoneCollisionPoint\("(\w+)"', text))
            # Every animation carries the bones its file looks up: its *BoneName fields and GetBoneTransformIndex("name").
            named.setdefault(''.join(vals).replace('\\', '/'), set()).update(
                re.findall(r'\w*[Bb]one\w*\s*=\s*"(\w+)"', text) + re.findall(r'GetBoneTransformIndex\("(\w+)"\)', text))
names_in = lambda t: set(re.findall(r'"([A-Za-z][\w\-]*)"', t))
for path in {n for n in literals if re.fullmatch(r'[\w/ ]+(Dict|Map|_dict)', n) and '/' in n and not re.match('SpriteSheets/(?!Animations/)', n)}:
    # Subclasses pass their sprite names to the base class that loads the dictionary.
    users = {os.path.basename(p)[:-3] for p, t in sources.items() if '"' + path + '"' in t}
    tdicts[path] = {n for t in sources.values() if '"' + path + '"' in t or users & set(re.findall(r'class\s+\w+\s*:\s*(\w+)', t)) for n in names_in(t)}
for text in sources.values():  # paths built as constant + "...Dict"
    consts = dict(re.findall(r'(\w+)\s*=\s*@?"([^"]*)"', text))
    for var, tail in re.findall(r'(\w+)\s*\+\s*@?"(\w*(?:Dict|Map))"', text):
        if var in consts and '/' in consts[var]:
            tdicts.setdefault(consts[var] + tail, set()).update(names_in(text))
melee = set().union(*(names_in(t) for p, t in sources.items() if 'Weapons/Melee' in p.replace(os.sep, '/')))
for folder, prefix in (('Sword', 'sword'), ('Spear', 'spear'), ('Axe', 'axe')):
    base = 'Animations/Weapons/Melee/%s/%s' % (folder, prefix)
    anims.update(base + s for s in ('_hold', '_idle', '_combo_1', '_combo_2'))
    held.update(base + s for s in ('_hold', '_idle', '_combo_1', '_combo_2'))
    tdicts[base + 'Dict'] = melee
    # The blade is the bone named for the weapon kind (its collision bone); through the hit window it thrusts
    # out from the shoulder along the aim (the hold's -x, as the aimed bones).
    for s in ('_hold', '_idle', '_combo_1', '_combo_2'):
        blade[base + s] = [prefix]
# The hoe's blade strikes out along the aim the same way, into the ground the player points at.
for s in ('_default', '_swing'):
    blade['Animations/Weapons/Melee/Tools/hoe/hoe' + s] = ['hoe']
# Rigged structures: AddAnimations(prefix, states...) loads prefix + state; a prefix held in a variable is
# one of the animation-path literals of the class or of the classes that derive from it.
for path, text in sources.items():
    for prefix, states in re.findall(r'AddAnimations\(\s*(\w+|"[^"]*")((?:\s*,\s*"\w+")+)\s*\)', text):
        cls = os.path.basename(path)[:-3]
        kin = [t for t in sources.values() if t is text or re.search(r':\s*' + cls + r'\b', t)]
        prefixes = [prefix[1:-1]] if prefix.startswith('"') else \
            [p for t in kin for p in re.findall(r'"(Animations/[\w/]+_)"', t)]
        anims.update(p + st for p in prefixes for st in re.findall(r'"(\w+)"', states))
    for prefix, var in re.findall(r'AddAnimations\(\s*"([^"]*)"\s*,\s*(\w+)\s*\)', text):  # states in a string array
        anims.update(prefix + st for st in re.findall(r'"(\w+)"', re.search(var + r'\s*=\s*new string\[\]\s*\{(.*?)\}', text, re.S).group(1)))
# The player rig: one animation per name PlayerEntity plays or compares, under Animations/HumanMale/.
player = ''.join(t for p, t in sources.items() if 'PlayerEntity' in os.path.basename(p))
anim_names = set(re.findall(
    r'(?:(?:TransitionToAnimation|StartAnimation|PlayAnimation\w*|Mount\w*)\(|CurrentAnimation\s*[!=]=\s*)"(\w+)"', player))
anim_names.update(re.findall(r'"(\w+)"', re.search(r'PLAYER_ANIMATION_NAMES =\s*\{(.*?)\}', player, re.S).group(1)))
anim_names.update(('idle', 'idleExhausted'))
anims.update('Animations/HumanMale/humanMale_' + n for n in anim_names)
# Its body-part sprites: the player's part names, those built as prefix + colour with every skin and hair colour.
TINTS = 'brown dark fair ochre pale pink tan yellow auburn black blonde darkbrown grey red white'.split()
parts = set(re.findall(r'"((?:male|female|hair|man)_\w*)"', player))
tdicts.setdefault('Animations/HumanMale/humanMale_Dict', set()).update(
    {p for p in parts if not p.endswith('_')} | {p + c for p in parts if p.endswith('_') for c in TINTS}
    | {'%s_head_%s_%s' % (g, c, f) for g in ('male', 'female') for c in TINTS for f in '123'}
    | {h + '_' + c for h in literals if re.fullmatch(r'hair_(?:male|female)_\w+', h) for c in TINTS}
    | {'male_%s_%s' % (h, c) for h in literals if re.fullmatch(r'facialhair_\w+', h) for c in TINTS}  # base + variation + hair colour
    | set().union(*(names_in(t) for p, t in sources.items() if re.search('/Items/(Armor|Equipment)/', p.replace(os.sep, '/'))
                    or re.search(r'class \w+\s*:\s*BackArmor\b', t)))  # armour and back gear draw from it too
    | set(re.findall(r'"(bandage_\w+)"', player)))  # and the bandages wrapped over its parts
BASE = 'Content/Runtime/Base/'
def tdict(path, names, png_name='blank.png', rgba=None, size=16, origin=(8, 8), wide=False):
    png(os.path.join(os.path.dirname(path), png_name), size * len(names | {'blank'}) if wide else size, size,
        rgba or ((200, 160, 120, 255) if '/HumanMale/' in path else (0, 0, 0, 0)))
    with open(path, 'w') as f:
        f.write('<TextureDictionary><TexturePath>%s</TexturePath>\n' % png_name + ''.join(
            '<Texture name="%s"><X>%d</X><Y>0</Y><Width>%d</Width><Height>%d</Height><OriginX>%d</OriginX><OriginY>%d</OriginY></Texture>\n'
            % ((n, size * i, size, size) + origin) for i, n in enumerate(sorted(names | {'blank'}))) + '</TextureDictionary>\n')  # distinct regions: code keys on them
# A shield's board is drawn from its dictionary, a flat visible sheet as wide as its entries, each a board big enough
# to cover a charging creature's tusks: a hit on the raised shield is tested on its pixels (AdditionalRig.IsAtPoint).
SKINS = {'Animations/Shields/': ('Animations/Shields/shieldDict', {'shield_wooden': 'shield_wooden'})}
BOARD = {'rgba': (150, 110, 60, 255), 'size': 48, 'origin': (24, 24), 'wide': True}
for path, names in tdicts.items():
    tdict(BASE + path + '.tdict', names, **(BOARD if path in [d for d, _ in SKINS.values()] else {}))
tdict(BASE + 'blank.tdict', set())
# Creatures stand a 32-pixel box on their rig's root.
tdict(BASE + 'creature.tdict', set(), 'creature.png', CREATURE_RGBA, 32, (16, 32))
CREATURE_ANIMS = ('Animations/Mobs/', 'Animations/Enemies/', 'Animations/Bosses/', 'Animations/Xenoid/')
# The player's bones (PlayerEntity's man_* names) standing around the root, y down.
RIG = [('man_back', -6, -14), ('man_upperarm_back', 4, -14), ('man_forearm_back', 4, 0), ('man_hand_back', 4, 12),
       ('man_thigh_back', 3, 22), ('man_lowerleg_back', 3, 38), ('man_foot_back', 5, 52), ('man_pelvis', 0, 10),
       ('man_stomach', 0, 0), ('man_ribcage', 0, -12), ('man_neck', 0, -24), ('man_head', 0, -36),
       ('man_thigh_front', -3, 22), ('man_lowerleg_front', -3, 38), ('man_foot_front', -1, 52),
       ('man_upperarm_front', -4, -14), ('man_forearm_front', -4, 0), ('man_hand_front', -4, 12)]
# Animations whose handlers wait for a trigger or a frame number: (frame, trigger) of each keyframe.
# A bandage wraps the thigh, torso and arm (the player's stages) before its own wrap ends; a potion
# is drunk at frame 35; a xenoid capsule looses its spell on "fire".
KEYFRAMES = {
    'Animations/HumanMale/humanMale_bandageSelf': [(0, ''), (18, 'stage1Complete'), (36, 'stage2Complete'), (54, 'stage3Complete'), (60, 'animationComplete')],
    'HeldItems/Bandage/_armBandageSelf': [(0, ''), (66, 'animationComplete')],
    'Animations/Held Objects/_armDrink': [(0, ''), (40, 'animationComplete')],
    'Animations/Xenoid/XeniteCapsule/xenite_capsule_activate': [(0, ''), (3, 'fire'), (6, 'animationComplete')],
    'Animations/Xenoid/XeniteCapsule/xenite_capsule_activateSelf': [(0, ''), (3, 'fire'), (6, 'animationComplete')],
}
TRIGGERS = {t for x in sources.values() for t in re.findall(r'TriggerString\s*==\s*"(\w+)"', x) + re.findall(
    r'case "(\w+)":', ''.join(re.findall(r'switch \(e\.TriggerString\)(.*?)\n\s*\}\n', x, re.S)))} - {'animationComplete'}
ATTACKS = re.compile('attack|atk|combo|bash|slam|kick|stomp|strike|swing|bite|whip')
LOOPING = ('idle', 'walk', 'run', 'hold', 'default', 'loop', 'fly', 'float', 'crawl', 'sleep', 'dance', 'rockout')
# A top dismount ends by moving the player by man_pelvis's place (authored facing left): from the climb's last rung
# (feet 3 px into the row below the ladder tile) onto the ledge beside the ladder's top, onto the top, or crouched
# beside it (PlayerEntity's dismount spots). The rig's root carries the body there, the pelvis 10 below it.
DISMOUNTS = {'ladderStandingDismountAbove': (-50, -99), 'ladderStandingDismountAbove_fast': (-50, -99),
             'ladderStandingDismountAbovePlatform': (-18, -99), 'ladderCrouchingDismountAbove': (-44, -75)}
for path in sorted(anims):
    full = BASE + path + '.anim'
    os.makedirs(os.path.dirname(full), exist_ok=True)
    # The player's parts are drawn from its animation's texture, so its rig uses the player dictionary.
    tex = BASE + ('Animations/HumanMale/humanMale_Dict.tdict' if '/HumanMale/' in path else
                  'creature.tdict' if path.startswith(CREATURE_ANIMS) and path not in held else 'blank.tdict')
    rel = os.path.relpath(tex, os.path.dirname(full)).replace(os.sep, '/')
    skin = next((s for d, s in SKINS.items() if path.startswith(d)), None)
    textures = '<Texture dictionary="%s" name="blank"/>' % rel + ''.join(
        '<Texture dictionary="%s.tdict" name="%s"/>' % (os.path.basename(skin[0]), t) for t in (skin[1].values() if skin else ()))
    bone = lambda b: ('<Bone name="%s"><ParentIndex>%d</ParentIndex><TextureIndex>%d</TextureIndex>'
                      '<Position><X>%d</X><Y>%d</Y></Position><Rotation>0</Rotation><Scale><X>1</X><Y>1</Y></Scale></Bone>'
                      % (b[:2] + (1 + list(skin[1]).index(b[0]) if skin and b[0] in skin[1] else 0,) + b[2:]))
    bones = [('root', -1, 0, 0)] + ([(n, 0, x, y) for n, x, y in RIG] if '/HumanMale/' in path or path in held else [])
    # A bone whose position the item asks for (a muzzle, a spell's core) stands at arm's length along the aim.
    bones += [(n, 0, -48, 0) for n in sorted(aimed.get(path, set()) - {b[0] for b in bones})]
    bones += [(n, 0, -4, 12) for n in sorted(own.get(path, set()) - {b[0] for b in bones})]
    bones += [(n, 0, 0, 0) for n in sorted(named.get(path, set()) - {b[0] for b in bones})]
    bones = [b for b in bones if b[0] not in blade.get(path, [])]  # a blade bone is keyed below
    lunge = sorted(ahead.get(path, set()) - {b[0] for b in bones})
    lift = DISMOUNTS.get(os.path.basename(path).replace('humanMale_', '')) if '/HumanMale/' in path else None
    at = lambda n: [('root', -1, lift[0] * n // 6, (lift[1] - 10) * n // 6)] + bones[1:] if lift else bones
    key = lambda n, t: ('<Keyframe frame="%d" trigger="%s" hflip="False" vflip="False">' % (n, t)
                        + ''.join(bone(b) for b in at(n) + [(a, 0, -16 * n, -20) for a in lunge]
                                                    + [(b, 0, 60 - 48 * n, 0) for b in blade.get(path, [])]) + '</Keyframe>')
    loops = any(w in path.lower() for w in LOOPING)
    # The player leaves the ground on jumpBegin's doJump; one-shot animations end on animationComplete, attacks
    # open and close their hit window, and one named for a trigger the code waits on raises it midway.
    name, trig = os.path.basename(path).lower(), {0: 'doJump' if path.endswith('_jumpBegin') else '', 6: ''}
    if not loops:
        trig[6] = 'animationComplete'
        if ATTACKS.search(name):
            trig[1], trig[5] = 'enableCollisions', 'disableCollisions'
        trig.update({3: t for t in sorted(TRIGGERS) if len(t) > 3 and t.lower() in name})
    trig = dict(KEYFRAMES.get(path, trig))
    with open(full, 'w') as f:
        f.write('<Animation><FrameRate>12</FrameRate><LoopFrame>%d</LoopFrame>%s%s</Animation>\n'
                % (0 if loops else -1, ''.join(key(n, t) for n, t in sorted(trig.items())), textures))

# Every PNG a JSON content file names.
for path in glob.glob('Content/Runtime/Base/**/*.json', recursive=True):
    for name in re.findall(r'"([\w/\-]+\.png)"', open(path).read()):
        png(os.path.join('Content/Runtime/Base', name), 64, 64, (150, 150, 150, 255))
