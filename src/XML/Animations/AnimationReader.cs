/*
 * Builds Animation objects from keyframe animation XML. LoadAnimation resolves a file path, loads
 * the document and passes it, with the file's directory, to CreateAnimation. CreateAnimation reads
 * the frame rate and loop frame, then every Keyframe with its Bone elements. For each Texture
 * element it asks CreateTextureEntry for an entry whose texture and bounds come from a texture
 * dictionary. One CreateAnimation overload loads those dictionaries from disk relative to the
 * XML's directory and returns null on any error; the other takes an already loaded dictionary and
 * lets exceptions propagate.
 */
using System;
using System.Xml.Linq;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Globalization;
using Demina;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.XML.Animations
{
    public static class AnimationReader
    {
        /// <summary>
        /// Loads an animation from a file path; contentPath may be absolute, otherwise
        /// ContentPrefix is prepended. Returns null instead of throwing when anything fails.
        /// </summary>
        public static Animation LoadAnimation(string contentPath, string ContentPrefix = "")
        {
            try
            {
                // determine if filePath is rooted path or just 
                // relative directories
                string pathToAnimationXml;
                // Rooted paths are only normalized; the prefix is ignored for them.
                if (Path.IsPathRooted(contentPath))
                {
                    pathToAnimationXml = Path.GetFullPath(contentPath);
                }
                else
                {
                    // Prefix and path are joined by plain concatenation, so the prefix must end
                    // with its own separator: "Content/" + "anims/walk.xml" gives
                    // "Content/anims/walk.xml", which GetFullPath then resolves against the
                    // current directory.
                    pathToAnimationXml = Path.GetFullPath(ContentPrefix + contentPath);
                }

                XDocument xmlDoc = XDocument.Load(pathToAnimationXml);

                // Dictionary paths inside the XML are resolved relative to this directory, not the
                // current directory.
                string animationContentdirectory = new FileInfo(pathToAnimationXml).DirectoryName;

                return CreateAnimation(xmlDoc , animationContentdirectory);
            }
            catch(System.Exception ex)
            {
                // A missing file or malformed XML ends here: the exception is passed to
                // Logger.Error and the caller gets null, so callers must check the result.
                Logger.Error(ex, ex.Message);

                return null;
            }            
        }

        /// <summary>
        /// Forwards to the CreateAnimation overload that uses an already loaded texture dictionary;
        /// nothing is caught, so parse errors reach the caller.
        /// </summary>
        public static Animation LoadAnimation(XDocument animationXDocument, Texture2D animationTexture, TextureDictionary animationTextureDictionary)
        {
            return CreateAnimation(animationXDocument, animationTexture, animationTextureDictionary);
        }

        /// <summary>
        /// Builds an animation whose texture entries all point at the given
        /// animationTextureDictionary. There is no try block here, so malformed or missing elements
        /// throw to the caller.
        /// </summary>
        public static Animation CreateAnimation(XDocument animationXML, Texture2D animationTexture, TextureDictionary animationTextureDictionary)
        {
            Animation animation = new Animation();
            animation.Version = "1.0";

            // The root element must be named Animation. The lookup uses the root's default
            // namespace, so a namespaced file still matches. A different root name yields null and
            // a NullReferenceException on the next line.
            XElement xanim = animationXML.Element(XName.Get("Animation", animationXML.Root.GetDefaultNamespace().NamespaceName));

            animation.FrameRate = Int32.Parse(xanim.Element(XName.Get("FrameRate", xanim.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
            animation.LoopFrame = Int32.Parse(xanim.Element(XName.Get("LoopFrame", xanim.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

            // Times are derived from whole frames: at FrameRate 30, frameTime is 1/30 ≈ 0.0333,
            // and LoopFrame 60 gives LoopTime 60 × 0.0333 = 2.0. This is float division, so a
            // FrameRate of 0 gives an infinite frameTime rather than an exception.
            float frameTime = 1.0f / animation.FrameRate;
            animation.LoopTime = animation.LoopFrame * frameTime;
            // A LoopFrame of -1 is the only value that turns looping off; any other value,
            // including 0, leaves Loop true.
            animation.Loop = (!(animation.LoopFrame == -1));

            animation.Keyframes = new List<Keyframe>();
            // Keyframes are appended in document order; their frame numbers are not sorted or
            // checked for gaps here.
            foreach(XElement xkey in xanim.Elements(XName.Get("Keyframe", xanim.GetDefaultNamespace().NamespaceName)))
            {   
                Keyframe keyframe = new Keyframe();
                // The frame and trigger attributes are required: if either is missing, Attribute
                // returns null and reading Value throws.
                keyframe.FrameNumber = Int32.Parse(xkey.Attribute(XName.Get("frame", xkey.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                // FrameTime is the keyframe's start offset: frame 15 at FrameRate 30 gives 15 ×
                // 1/30 = 0.5.
                keyframe.FrameTime = frameTime * keyframe.FrameNumber;
                keyframe.Trigger = xkey.Attribute(XName.Get("trigger", xkey.GetDefaultNamespace().NamespaceName)).Value;
                bool hflip;
                // The hflip and vflip attributes must exist, but text TryParse rejects, such as
                // "1" or "yes", quietly becomes false; "true" and "false" are accepted in any
                // letter case.
                if (!Boolean.TryParse(xkey.Attribute(XName.Get("hflip", xkey.GetDefaultNamespace().NamespaceName)).Value, out hflip))
                    hflip = false;
                keyframe.FlipHorizontally = hflip;
                bool vflip;
                if (!Boolean.TryParse(xkey.Attribute(XName.Get("vflip", xkey.GetDefaultNamespace().NamespaceName)).Value, out vflip))
                    vflip = false;
                keyframe.FlipVertically = vflip;

                keyframe.Bones = new BoneCollection();
                foreach (XElement xBone in xkey.Elements(XName.Get("Bone", xkey.GetDefaultNamespace().NamespaceName)))
                {
                    var bone = new Bone();

                    bone.Name = xBone.Attribute(XName.Get("name", xBone.GetDefaultNamespace().NamespaceName)).Value;

                    // Get instance count
                    int count = keyframe.Bones.Count(b => bone.Name == b.Name);
                    // The count covers only bones already added to this keyframe, so three bones
                    // named "arm" get Instance 0, 1 and 2 in XML order.
                    bone.Instance = count;

                    bool hiddenState;
                    var elemHidden = xBone.Element(XName.Get("Hidden", xBone.GetDefaultNamespace().NamespaceName));
                    // Hidden is optional; a missing element and text that isn't a boolean both
                    // mean not hidden.
                    if (elemHidden == null || !Boolean.TryParse(elemHidden.Value, out hiddenState))
                        hiddenState = false;
                    bone.Hidden = hiddenState;

                    bool hflipState;
                    // TextureFlipHorizontal and TextureFlipVertical follow the same rule: absent
                    // or unparsable means false.
                    if (xBone.Element(XName.Get("TextureFlipHorizontal", xBone.GetDefaultNamespace().NamespaceName)) == null || !Boolean.TryParse(xBone.Element(XName.Get("TextureFlipHorizontal", xBone.GetDefaultNamespace().NamespaceName)).Value, out hflipState))
                        hflipState = false;
                    bone.TextureFlipHorizontal = hflipState;

                    bool vflipState;
                    var elemVflip = xBone.Element(XName.Get("TextureFlipVertical", xBone.GetDefaultNamespace().NamespaceName));
                    if (elemVflip == null || !Boolean.TryParse(elemVflip.Value, out vflipState))
                        vflipState = false;
                    bone.TextureFlipVertical = vflipState;

                    // ParentIndex, TextureIndex, Position, Rotation and Scale are required: a
                    // missing element throws NullReferenceException, and non-numeric text throws
                    // FormatException. The indices are stored as read, not checked against the
                    // bone or texture counts.
                    bone.ParentIndex = int.Parse(xBone.Element(XName.Get("ParentIndex", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    bone.TextureIndex = int.Parse(xBone.Element(XName.Get("TextureIndex", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                    XElement xpos = xBone.Element(XName.Get("Position", xBone.GetDefaultNamespace().NamespaceName));

                    Vector2 position;
                    // Numbers are parsed with the invariant culture, so decimals must use a period
                    // regardless of the machine's locale.
                    position.X = Single.Parse(xpos.Element(XName.Get("X", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    position.Y = Single.Parse(xpos.Element(XName.Get("Y", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    bone.Position = position;

                    bone.Rotation = Single.Parse(xBone.Element(XName.Get("Rotation", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                    XElement xscale = xBone.Element(XName.Get("Scale", xBone.GetDefaultNamespace().NamespaceName));

                    Vector2 scale;
                    scale.X = Single.Parse(xscale.Element(XName.Get("X", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    scale.Y = Single.Parse(xscale.Element(XName.Get("Y", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    bone.Scale = scale;

                    // SelfIndex is read before Add, so it is the bone's zero-based position in XML
                    // order: the first bone gets 0, the second 1.
                    bone.SelfIndex = keyframe.Bones.Count;

                    keyframe.Bones.Add(bone);
                }

                // Sorting happens only after every bone is added, so Instance and SelfIndex keep
                // the XML order even if SortBones reorders the collection.
                keyframe.SortBones();

                // This block sits inside the keyframe loop, so Textures is replaced by a fresh
                // list for each keyframe and refilled from every Texture element under Animation.
                // With no Keyframe elements, this method never assigns Textures.
                animation.Textures = new List<TextureEntry>();
                foreach (XElement xtex in xanim.Elements(XName.Get("Texture", xkey.GetDefaultNamespace().NamespaceName)))
                {
                    TextureEntry tex = CreateTextureEntry(xtex, animationTextureDictionary);
                    // TDict is set only when at least one Texture element exists.
                    animation.TDict = animationTextureDictionary;
                    animation.Textures.Add(tex);
                }

                animation.Keyframes.Add(keyframe);
            }

            return animation;
        }

        /// <summary>
        /// Builds an animation whose texture entries each load their dictionary from a path
        /// relative to animationContentDirectory. Every step runs inside the try block, so any
        /// parse or load failure yields null instead of a partial animation.
        /// </summary>
        public static Animation CreateAnimation(XDocument animationXML, string animationContentDirectory)
        {
            Animation animation = new Animation();
            animation.Version = "1.0";

            try
            {
                XElement xanim = animationXML.Element(XName.Get("Animation", animationXML.Root.GetDefaultNamespace().NamespaceName));

                animation.FrameRate = Int32.Parse(xanim.Element(XName.Get("FrameRate", xanim.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                animation.LoopFrame = Int32.Parse(xanim.Element(XName.Get("LoopFrame", xanim.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                float frameTime = 1.0f / animation.FrameRate;
                animation.LoopTime = animation.LoopFrame * frameTime;
                animation.Loop = (!(animation.LoopFrame == -1));

                animation.Keyframes = new List<Keyframe>();
                // Keyframe and bone parsing below follows the same rules as the other
                // CreateAnimation overload; only the texture step differs.
                foreach (XElement xkey in xanim.Elements(XName.Get("Keyframe", xanim.GetDefaultNamespace().NamespaceName)))
                {
                    Keyframe keyframe = new Keyframe();
                    keyframe.FrameNumber = Int32.Parse(xkey.Attribute(XName.Get("frame", xkey.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                    keyframe.FrameTime = frameTime * keyframe.FrameNumber;
                    keyframe.Trigger = xkey.Attribute(XName.Get("trigger", xkey.GetDefaultNamespace().NamespaceName)).Value;
                    bool hflip;
                    if (!Boolean.TryParse(xkey.Attribute(XName.Get("hflip", xkey.GetDefaultNamespace().NamespaceName)).Value, out hflip))
                        hflip = false;
                    keyframe.FlipHorizontally = hflip;
                    bool vflip;
                    if (!Boolean.TryParse(xkey.Attribute(XName.Get("vflip", xkey.GetDefaultNamespace().NamespaceName)).Value, out vflip))
                        vflip = false;
                    keyframe.FlipVertically = vflip;

                    keyframe.Bones = new BoneCollection();
                    foreach (XElement xBone in xkey.Elements(XName.Get("Bone", xkey.GetDefaultNamespace().NamespaceName)))
                    {
                        var bone = new Bone();

                        bone.Name = xBone.Attribute(XName.Get("name", xBone.GetDefaultNamespace().NamespaceName)).Value;

                        // Get instance count
                        int count = keyframe.Bones.Count(b => bone.Name == b.Name);
                        bone.Instance = count;

                        bool hiddenState;
                        var elemHidden = xBone.Element(XName.Get("Hidden", xBone.GetDefaultNamespace().NamespaceName));
                        if (elemHidden == null || !Boolean.TryParse(elemHidden.Value, out hiddenState))
                            hiddenState = false;
                        bone.Hidden = hiddenState;

                        bool hflipState;
                        if (xBone.Element(XName.Get("TextureFlipHorizontal", xBone.GetDefaultNamespace().NamespaceName)) == null || !Boolean.TryParse(xBone.Element(XName.Get("TextureFlipHorizontal", xBone.GetDefaultNamespace().NamespaceName)).Value, out hflipState))
                            hflipState = false;
                        bone.TextureFlipHorizontal = hflipState;

                        bool vflipState;
                        var elemVflip = xBone.Element(XName.Get("TextureFlipVertical", xBone.GetDefaultNamespace().NamespaceName));
                        if (elemVflip == null || !Boolean.TryParse(elemVflip.Value, out vflipState))
                            vflipState = false;
                        bone.TextureFlipVertical = vflipState;

                        bone.ParentIndex = int.Parse(xBone.Element(XName.Get("ParentIndex", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                        bone.TextureIndex = int.Parse(xBone.Element(XName.Get("TextureIndex", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                        XElement xpos = xBone.Element(XName.Get("Position", xBone.GetDefaultNamespace().NamespaceName));

                        Vector2 position;
                        position.X = Single.Parse(xpos.Element(XName.Get("X", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                        position.Y = Single.Parse(xpos.Element(XName.Get("Y", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                        bone.Position = position;

                        bone.Rotation = Single.Parse(xBone.Element(XName.Get("Rotation", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);

                        XElement xscale = xBone.Element(XName.Get("Scale", xBone.GetDefaultNamespace().NamespaceName));

                        Vector2 scale;
                        scale.X = Single.Parse(xscale.Element(XName.Get("X", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                        scale.Y = Single.Parse(xscale.Element(XName.Get("Y", xBone.GetDefaultNamespace().NamespaceName)).Value, CultureInfo.InvariantCulture);
                        bone.Scale = scale;

                        bone.SelfIndex = keyframe.Bones.Count;

                        keyframe.Bones.Add(bone);
                    }

                    keyframe.SortBones();

                    animation.Textures = new List<TextureEntry>();
                    // Each Texture element loads its own dictionary, and this repeats for every
                    // keyframe.
                    foreach (XElement xtex in xanim.Elements(XName.Get("Texture", xkey.GetDefaultNamespace().NamespaceName)))
                    {
                        TextureDictionary tex_dictionary = null;
                        TextureEntry tex = CreateTextureEntry(animationContentDirectory, xtex, out tex_dictionary);
                        // TDict is overwritten on each pass, so it ends as the dictionary of the
                        // last Texture element read.
                        animation.TDict = tex_dictionary;  
                        animation.Textures.Add(tex);
                    }

                    animation.Keyframes.Add(keyframe);
                }
            }
            catch(System.Exception ex)
            {
                // Failures from CreateTextureEntry also end here and produce null. One example is
                // InvalidDataException for a Texture without dictionary and name attributes.
                Logger.Error(ex, ex.Message);
                return null;
            }

            return animation;
        }


        /// <summary>
        /// Makes an entry from a Texture element using a dictionary the caller already loaded;
        /// tdict must not be null, since its Texture is read unconditionally.
        /// </summary>
        private static TextureEntry CreateTextureEntry(XElement xtex, TextureDictionary tdict)
        {
            TextureEntry texEntry = new TextureEntry();

            // determine if they use dictionaries
            var dictionary_path = xtex.Attribute(XName.Get("dictionary", xtex.GetDefaultNamespace().NamespaceName));        
            var name_attrib = xtex.Attribute(XName.Get("name", xtex.GetDefaultNamespace().NamespaceName));

            // if yes, load from dictionary atlas
            if (dictionary_path != null && name_attrib != null)
            {
                // Only the presence of the dictionary attribute matters here; its path value is
                // not read, because the dictionary was supplied.
                texEntry.UseDictionary = true;
                texEntry.Texture = tdict.Texture;
                // The name attribute must match a key in the dictionary's TextureCollection, or
                // the lookup throws.
                texEntry.TextureBounds = tdict.TextureCollection[name_attrib.Value];
            }
            else
            {
                texEntry.UseDictionary = false;
                
                // A Texture element lacking either attribute is rejected with
                // InvalidDataException, so no entry is returned with UseDictionary false.
                throw new InvalidDataException();
            }

            return texEntry;
        }

        /// <summary>
        /// Makes an entry by loading the texture dictionary named by the element's dictionary
        /// attribute, and also returns that dictionary through tdict.
        /// </summary>
        private static TextureEntry CreateTextureEntry(string animationContentDirectory, XElement xtex, out TextureDictionary tdict)
        {
            TextureEntry texEntry = new TextureEntry();

            // determine if they use dictionaries
            var dictionary_path = xtex.Attribute(XName.Get("dictionary", xtex.GetDefaultNamespace().NamespaceName));        
            var name_attrib = xtex.Attribute(XName.Get("name", xtex.GetDefaultNamespace().NamespaceName));

            // if yes, load from dictionary atlas
            if (dictionary_path != null && name_attrib != null)
            {
                texEntry.UseDictionary = true;
                // The dictionary path is relative to the animation file's directory, and passing
                // it through Uri collapses ".." segments. For example, C:\Game\Content\Anims with
                // ../Atlas/a.xml resolves to C:\Game\Content\Atlas\a.xml. A rooted attribute value
                // replaces the directory, as Path.Combine does.
                string tex_dict_path = Path.GetFullPath(new Uri(Path.Combine(animationContentDirectory, dictionary_path.Value)).LocalPath);
                tdict = ContentHandler.getTextureDictionary(tex_dict_path);
                texEntry.Texture = tdict.Texture;
                texEntry.TextureBounds = tdict.TextureCollection[name_attrib.Value];
            }
            else
            {
                texEntry.UseDictionary = false;
                
                throw new InvalidDataException();
            }

            return texEntry;
        }
    }
}
