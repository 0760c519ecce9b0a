// Replaces the Mercury Particle Engine's content loading: reads a ParticleEffect from an .xnb
// whose reader is "ProjectMercury.ParticleEffectReader, Stubs" and whose body is one string of
// effect XML, e.g.
// <ParticleEffect Name="sparks">
//   <ConeEmitter Budget="200" Term="0.8" ReleaseQuantity="12" ReleaseSpeed="90 30" ReleaseScale="6 2"
//                ReleaseColour="1 0.8 0.4" ReleaseRotation="0 3.14" Direction="-1.57" ConeAngle="1"
//                MinimumTriggerPeriod="0" BlendMode="Add" ParticleTextureAssetName="spark">
//     <OpacityInterpolator2 InitialOpacity="1" FinalOpacity="0" />
//   </ConeEmitter>
//   <EffectPropertiesController><Property Key="light" Value="orange" /></EffectPropertiesController>
// </ParticleEffect>
// Attributes name the emitter's/modifier's properties; vectors and "value variation" pairs are
// space-separated numbers. Child elements of the effect are emitters or controllers by type name,
// child elements of an emitter are its modifiers.
using System;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Controllers;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;

namespace ProjectMercury
{
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            return Parse(XDocument.Parse(input.ReadString()).Root);
        }

        public static ParticleEffect Parse(XElement root)
        {
            ParticleEffect effect = new ParticleEffect();
            effect.Name = (string)root.Attribute("Name");
            foreach (XElement element in root.Elements())
            {
                object part = Create(element.Name.LocalName);
                if (part is Emitter emitter)
                {
                    SetProperties(emitter, element);
                    foreach (XElement modifierElement in element.Elements())
                    {
                        Modifier modifier = Create(modifierElement.Name.LocalName) as Modifier;
                        if (modifier == null) throw new ContentLoadException("Unknown particle modifier " + modifierElement.Name.LocalName);
                        SetProperties(modifier, modifierElement);
                        emitter.Modifiers.Add(modifier);
                    }
                    effect.Add(emitter);
                }
                else if (part is EffectPropertiesController properties)
                {
                    foreach (XElement property in element.Elements("Property"))
                    {
                        properties.Properties[(string)property.Attribute("Key")] = (string)property.Attribute("Value");
                    }
                    effect.Controllers.Add(properties);
                }
                else
                {
                    throw new ContentLoadException("Unknown particle effect part " + element.Name.LocalName);
                }
            }
            return effect;
        }

        private static object Create(string typeName)
        {
            foreach (Type type in typeof(ParticleEffectReader).Assembly.GetTypes())
            {
                if (type.Name == typeName && !type.IsAbstract &&
                    (typeof(Emitter).IsAssignableFrom(type) || typeof(Modifier).IsAssignableFrom(type) || typeof(Controller).IsAssignableFrom(type)))
                {
                    return Activator.CreateInstance(type);
                }
            }
            return null;
        }

        private static void SetProperties(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                PropertyInfo property = target.GetType().GetProperty(name);
                FieldInfo field = property == null ? target.GetType().GetField(name) : null;
                Type type = property != null ? property.PropertyType : field != null ? field.FieldType : null;
                if (type == null || (property != null && property.SetMethod == null)) continue;
                object value = ParseValue(type, attribute.Value);
                if (property != null) property.SetValue(target, value);
                else field.SetValue(target, value);
            }
        }

        private static object ParseValue(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            float[] n = Array.ConvertAll(text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries), s => float.Parse(s, CultureInfo.InvariantCulture));
            float At(int i) => i < n.Length ? n[i] : 0f;
            if (type == typeof(float)) return At(0);
            if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
            if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
            if (type == typeof(VariableFloat)) return new VariableFloat { Value = At(0), Variation = At(1) };
            if (type == typeof(VariableFloat3)) return new VariableFloat3 { Value = new Vector3(At(0), At(1), At(2)), Variation = new Vector3(At(3), At(4), At(5)) };
            throw new ContentLoadException("Cannot read a " + type.Name + " from \"" + text + "\"");
        }
    }
}
