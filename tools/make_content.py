"""Makes the binary placeholders of Content/ (see README): run from the repo root."""
import sys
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
