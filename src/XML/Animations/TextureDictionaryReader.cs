/*
 * Turns texture dictionary XML into a TextureDictionary: one texture plus a map from region names
 * to source rectangles and origins. LoadTextureDictionary resolves a file path.
 * CreaTextureDictionary with a directory reads TexturePath and loads that texture relative to the
 * XML's folder. CreaTextureDictionary with a texture then parses each Texture element into
 * TextureBounds. Only the file-path entry point catches errors, logging them and returning null;
 * the stream and direct overloads throw.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;

namespace SignsOfLife.XML.Animations
{
    public static class TextureDictionaryReader
    {
        public static TextureDictionary LoadTextureDictionary(string contentPath)
        {
            try 
            {  
                // determine if filePath is rooted path or just 
                // relative directories   
                string CONTENT_PREFIX = "Content/";    
                string pathToTextureDictionaryXML;                
                if (Path.IsPathRooted(contentPath))
                {
                    pathToTextureDictionaryXML = Path.GetFullPath(contentPath);
                }
                else
                {
                    // Relative paths get "Content/" prepended, and GetFullPath resolves the result
                    // against the current directory.
                    pathToTextureDictionaryXML = Path.GetFullPath(CONTENT_PREFIX + contentPath);
                }

                // load the xml file
                XDocument xmlDoc = XDocument.Load(pathToTextureDictionaryXML);
                
                // Get the base directory to load other content
                string textureDictionaryContentDirectory = new FileInfo(pathToTextureDictionaryXML).DirectoryName;

                // create the texture dictionary
                return CreaTextureDictionary(xmlDoc , textureDictionaryContentDirectory);
            }
            catch(System.Exception ex)
            {
                // Any exception thrown below, such as for a missing XML file or a malformed
                // number, is passed to Logger.Error and becomes a null result.
                Logger.Error(ex, ex.Message);

                // didn't work, send a null
                return null;
            }                                  
        }

        public static TextureDictionary LoadTextureDictionaryFromStream(Stream stream, Texture2D animationTexture)
        {
            // The caller supplies the texture, so TexturePath in the stream's XML is only checked
            // for being non-empty; nothing here catches exceptions.
            return CreaTextureDictionary(XDocument.Load(stream), animationTexture);            
        }

        public static TextureDictionary CreaTextureDictionary(XDocument textureDictinaryXML, Texture2D animationTexture)
        {            
            TextureDictionary dictionary = new TextureDictionary();
            dictionary.Version = "1.0";

            XElement xdict = textureDictinaryXML.Element(XName.Get("TextureDictionary", textureDictinaryXML.Root.GetDefaultNamespace().NamespaceName));

            // throw an exception if there's no texture path
            if (String.IsNullOrEmpty(xdict.Element(XName.Get("TexturePath", xdict.GetDefaultNamespace().NamespaceName)).Value))
                throw new NullReferenceException();
            
            dictionary.Texture = animationTexture;
    
            dictionary.TextureCollection = new Dictionary<string, TextureBounds>();
            foreach (XElement elem in xdict.Elements(XName.Get("Texture", xdict.GetDefaultNamespace().NamespaceName)))
            {
                // The name attribute is required. TextureCollection is a new Dictionary, so a
                // repeated name makes Add throw ArgumentException.
                var rect_name = elem.Attribute("name").Value;

                // Get rectangle values
                int x = Int32.Parse(elem.Element(XName.Get("X", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                // Rectangle fields are integers and origin fields are floats, all parsed with the
                // invariant culture; a missing element throws before anything is added for this
                // entry.
                int y = Int32.Parse(elem.Element(XName.Get("Y", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                int width = Int32.Parse(elem.Element(XName.Get("Width", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                int height = Int32.Parse(elem.Element(XName.Get("Height", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                // Get origin values
                float originx = Single.Parse(elem.Element(XName.Get("OriginX", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                float originy = Single.Parse(elem.Element(XName.Get("OriginY", elem.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                // generate the texture bounds
                TextureBounds tb = new TextureBounds(new Rectangle(x, y, width, height), new Vector2(originx, originy));

                // add to our collections
                dictionary.TextureCollection.Add(rect_name, tb);
            }

            return dictionary;
        }

        public static TextureDictionary CreaTextureDictionary(XDocument textureDictinaryXML, string textureDictinaryContentDirectory)
        {            

            XElement xdict = textureDictinaryXML.Element(XName.Get("TextureDictionary", textureDictinaryXML.Root.GetDefaultNamespace().NamespaceName));

            string texture_path = xdict.Element(XName.Get("TexturePath", xdict.GetDefaultNamespace().NamespaceName)).Value;
            // TexturePath is relative to the dictionary XML's own directory unless it is rooted,
            // in which case Path.Combine returns it unchanged.
            Texture2D animation_texture = ContentHandler.GetTextureRuntime(Path.Combine(textureDictinaryContentDirectory, texture_path));

            return CreaTextureDictionary(textureDictinaryXML, animation_texture);

        }
    }
}
