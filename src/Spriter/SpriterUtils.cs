/*
 * Builds a MonoGameDebugAnimator from a Spriter .scml file and reads the current frame's sprites
 * and points back as screen positions and rectangles. LoadSpriterAnimator settles the file path,
 * has ContentHandler parse the file, and fills an asset provider from GetSprites. GetSprites is
 * cached per full .scml path, so each file's images are looked up and loaded once. The query
 * methods all go through FindSprite or the frame's PointData, so they see only the frame left by
 * the animator's last Play or Update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;

namespace SignsOfLife.Spriter
{
    /// <summary>
    /// Loads Spriter animators with their images, and finds where the bones and points of the
    /// current frame are on screen.
    /// </summary>
    public static class SpriterUtils
    {
        /// <summary>
        /// Keyed by the full .scml path. Each value maps (folder id, file id) to that file's sprite
        /// and is shared by every animator loaded from the same file.
        /// </summary>
        private static Dictionary<string, Dictionary<KeyValuePair<int, int>, ISprite>> _spritesByScmlPath = new Dictionary<string, Dictionary<KeyValuePair<int, int>, ISprite>>();

        /// <summary>
        /// A relative path is taken under Content/ with ".scml" appended (a mod's relative path to an
        /// existing .scml file is used as it is); a rooted path may leave
        /// out the extension. Images come from the file's TexturePacker atlases, else from the
        /// image files beside the .scml. The animator shows the file's first entity.
        /// </summary>
        public static MonoGameDebugAnimator LoadSpriterAnimator(string path)
        {
            // A relative ".scml" path is tried against the working directory first, then under
            // Content/, and becomes absolute either way. For example, "mods/x.scml" stays there if
            // that file exists; otherwise it becomes the full path of "Content/mods/x.scml".
            if (Path.IsPathRooted(path) == false && path.EndsWith(".scml", StringComparison.OrdinalIgnoreCase))
            {
                path = Path.GetFullPath(File.Exists(path) ? path : Path.Combine("Content/", path));
            }
            // A rooted path with no file behind it gets ".scml" added, but only when that file
            // exists.
            if (Path.IsPathRooted(path) && File.Exists(path) == false && File.Exists(path + ".scml"))
            {
                path += ".scml";
            }
            // A relative path reaching this point has no ".scml" ending, so "Characters/robot"
            // resolves to the full path of "Content/Characters/robot.scml".
            string fullPath = Path.IsPathRooted(path) ? path : Path.GetFullPath(Path.Combine("Content/", path) + ".scml");

            // ContentHandler receives the settled path, which may still be relative, while the
            // image lookup below uses fullPath.
            SpriterDotNet.Spriter spriter = ContentHandler.GetSpriterRuntime(path);

            DefaultAssetProvider<ISprite> spriteProvider = new DefaultAssetProvider<ISprite>();
            foreach (KeyValuePair<KeyValuePair<int, int>, ISprite> entry in GetSprites(fullPath, spriter))
            {
                // Keys are (folder id, file id) pairs, matching how the frame's objects refer to
                // their images.
                spriteProvider.Set(entry.Key.Key, entry.Key.Value, entry.Value);
            }

            // Only the first entity is used; the animator can switch with SetEntity later.
            return new MonoGameDebugAnimator(spriter.Entities[0], spriteProvider);
        }

        private static Dictionary<KeyValuePair<int, int>, ISprite> GetSprites(string scmlPath, SpriterDotNet.Spriter spriter)
        {
            Dictionary<KeyValuePair<int, int>, ISprite> sprites;
            lock (_spritesByScmlPath)
            {
                // A hit returns the same dictionary instance an earlier call built.
                if (_spritesByScmlPath.TryGetValue(scmlPath, out sprites))
                {
                    return sprites;
                }
            }

            // Textures are made outside the lock: off the UI thread, making one waits for the UI thread.
            {
                string directory = Path.GetDirectoryName(scmlPath);
                Dictionary<string, ISprite> atlasSprites = new Dictionary<string, ISprite>(StringComparer.OrdinalIgnoreCase);
                // Atlas names are read relative to the .scml file's folder, and atlases that are
                // not on disk are skipped.
                foreach (SpriterElement atlas in spriter.Atlases)
                {
                    string atlasPath = Path.GetFullPath(Path.Combine(directory, atlas.Name));
                    if (File.Exists(atlasPath) == false)
                    {
                        continue;
                    }

                    TexturePackerSheet sheet = ContentHandler.GetTexturePackerSheetRuntime(atlasPath);
                    // The sheet's image name is resolved against the atlas file's own folder, not
                    // the .scml folder.
                    Texture2D texture = ContentHandler.GetTextureRuntime(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(atlasPath), sheet.Meta.Image)));
                    foreach (TexturePackerSheet.SheetFrame frame in sheet.Frames)
                    {
                        // Names are matched case-insensitively with backslashes turned into
                        // slashes. A later atlas overwrites an earlier frame of the same name.
                        atlasSprites[NormalizeName(frame.Filename)] = CreateSprite(texture, frame);
                    }
                }

                sprites = new Dictionary<KeyValuePair<int, int>, ISprite>();
                foreach (SpriterFolder folder in spriter.Folders)
                {
                    if (folder.Files == null)
                    {
                        continue;
                    }

                    foreach (SpriterFile file in folder.Files)
                    {
                        if (file.Type != SpriterFileType.Image)
                        {
                            continue;
                        }

                        ISprite sprite;
                        // The Spriter file name is normalised the same way, so "body\arm.png" is
                        // looked up as "body/arm.png".
                        string name = NormalizeName(file.Name);
                        // If the exact name is missing, the name without its extension
                        // ("body/arm") is tried before falling back to the image file on disk.
                        if (atlasSprites.TryGetValue(name, out sprite) == false && atlasSprites.TryGetValue(Path.ChangeExtension(name, null), out sprite) == false)
                        {
                            string imagePath = Path.GetFullPath(Path.Combine(directory, file.Name));
                            if (File.Exists(imagePath))
                            {
                                Texture2D texture = ContentHandler.GetTextureRuntime(imagePath);
                                // A loose image uses the whole texture, unrotated, with no trim
                                // offset.
                                sprite = new TexturePackerSprite(texture, texture.Bounds, false, texture.Width, texture.Height, 0, 0);
                            }
                        }

                        // Files found in neither place get no entry, so the provider returns
                        // default for them.
                        if (sprite != null)
                        {
                            sprites[new KeyValuePair<int, int>(folder.Id, file.Id)] = sprite;
                        }
                    }
                }

            }
            lock (_spritesByScmlPath)
            {
                // The dictionary is stored under the same path that was checked at the start.
                _spritesByScmlPath[scmlPath] = sprites;
                return sprites;
            }
        }

        private static string NormalizeName(string name)
        {
            // Null becomes an empty name so the dictionary lookups do not throw.
            return name == null ? "" : name.Replace('\\', '/');
        }

        private static TexturePackerSprite CreateSprite(Texture2D texture, TexturePackerSheet.SheetFrame frame)
        {
            // With no trim data, the sprite is taken as untrimmed at offset 0, with the frame's
            // size. With no source size, the trimmed size is used.
            TexturePackerSheet.SheetRect trimmed = frame.SpriteSourceSize ?? new TexturePackerSheet.SheetRect { W = frame.Frame.W, H = frame.Frame.H };
            TexturePackerSheet.SheetRect size = frame.SourceSize ?? new TexturePackerSheet.SheetRect { W = trimmed.W, H = trimmed.H };
            // A rotated frame is stored on its side in the atlas, so width and height swap. A
            // 30x50 trimmed frame covers 50x30 pixels of the texture.
            Rectangle source = new Rectangle(frame.Frame.X, frame.Frame.Y, frame.Rotated ? trimmed.H : trimmed.W, frame.Rotated ? trimmed.W : trimmed.H);
            return new TexturePackerSprite(texture, source, frame.Rotated, size.W, size.H, trimmed.X, trimmed.Y);
        }

        /// <summary>
        /// Returns the first sprite of the current frame whose timeline name equals boneName. It
        /// returns null when there is no animator, no frame data or no match.
        /// </summary>
        private static SpriterObject FindSprite(MonoGameAnimator animator, string boneName)
        {
            if (animator == null || animator.FrameData == null)
            {
                return null;
            }

            foreach (SpriterObject info in animator.FrameData.SpriteData)
            {
                if (info.BoneName == boneName)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Where the named sprite (or point) of the current frame is when the animator stands at
        /// position; zero when the frame has none.
        /// </summary>
        public static Vector2 GetSpriterGlobalBonePosition(MonoGameAnimator animator, string boneName, Vector2 position)
        {
            SpriterObject info = FindSprite(animator, boneName);
            if (info == null && animator != null && animator.FrameData != null)
            {
                // Falls back to a point of the same name when no sprite matches.
                animator.FrameData.PointData.TryGetValue(boneName, out info);
            }
            if (info == null)
            {
                return Vector2.Zero;
            }

            // Removes the animator's own Position and adds position, so the result is as if the
            // animator stood at position.
            return animator.GetPosition(info) - animator.Position + position;
        }

        public static Vector2 GetSpriterGlobalPointPosition(MonoGameAnimator animator, string pointName)
        {
            SpriterObject info;
            // Looks only at points and returns the position as the animator reports it, with no
            // offset.
            if (animator == null || animator.FrameData == null || animator.FrameData.PointData.TryGetValue(pointName, out info) == false)
            {
                return Vector2.Zero;
            }

            return animator.GetPosition(info);
        }

        /// <summary>
        /// The screen rectangle around the named sprite of the current frame, empty when none.
        /// </summary>
        public static Rectangle GetGlobalBoneBoundingRect(MonoGameAnimator animator, string boneName)
        {
            SpriterObject info = FindSprite(animator, boneName);
            // A sprite whose image cannot be found gives an empty rectangle, just as a missing
            // sprite does.
            ISprite sprite = info == null ? null : animator.SpriteProvider.Get(info.FolderId, info.FileId);
            if (sprite == null)
            {
                return Rectangle.Empty;
            }

            float posX;
            float posY;
            float rotation;
            animator.GetPositionAndRotation(info, out posX, out posY, out rotation);

            float pivotX = info.PivotX * sprite.Width;
            // Spriter's pivot Y counts from the bottom; flipping it measures from the top. A 40x20
            // image with pivot (0.5, 0.25) gets pivot pixels (20, 15).
            float pivotY = (1f - info.PivotY) * sprite.Height;
            Vector2 scale = new Vector2(info.ScaleX * animator.Scale.X, info.ScaleY * animator.Scale.Y);
            Matrix transform = Matrix.CreateRotationZ(rotation) * Matrix.CreateTranslation(posX, posY, 0f);

            Vector2 min = new Vector2(float.MaxValue);
            Vector2 max = new Vector2(float.MinValue);
            // Each corner, relative to the pivot, is scaled, rotated and moved to the sprite's
            // position. With the pivot above, the corners are (-20,-15), (20,-15), (-20,5) and
            // (20,5).
            foreach (Vector2 corner in new[] { new Vector2(-pivotX, -pivotY), new Vector2(sprite.Width - pivotX, -pivotY), new Vector2(-pivotX, sprite.Height - pivotY), new Vector2(sprite.Width - pivotX, sprite.Height - pivotY) })
            {
                Vector2 point = Vector2.Transform(corner * scale, transform);
                min = Vector2.Min(min, point);
                max = Vector2.Max(max, point);
            }
            // Truncating the minimum and rounding the size up keeps the box from shrinking by less
            // than a pixel.
            return new Rectangle((int)min.X, (int)min.Y, (int)Math.Ceiling(max.X - min.X), (int)Math.Ceiling(max.Y - min.Y));
        }

        public static SpriterBoneData GetSpriterBoneDataByName(MonoGameAnimator animator, string boneName)
        {
            SpriterObject info = FindSprite(animator, boneName);
            if (info == null)
            {
                return null;
            }

            // Sprite is null when the provider's image is not a TexturePackerSprite.
            return new SpriterBoneData(boneName, info, animator.SpriteProvider.Get(info.FolderId, info.FileId) as TexturePackerSprite);
        }

        /// <summary>
        /// Draws one sprite of a frame with its pivot at position, outside any animator.
        /// </summary>
        public static void DrawAtPosition(SpriteBatch spriteBatch, Vector2 position, ISprite sprite, SpriterObject info, Vector2 scale)
        {
            // The frame angle is in degrees counter-clockwise and is negated for drawing.
            float rotation = -MathHelper.ToRadians(info.Angle);
            // With exactly one axis mirrored, the product is negative and the turn direction flips
            // back. For example, scale (-1, 1) undoes the negation.
            if (scale.X * scale.Y < 0f)
            {
                rotation = -rotation;
            }

            // The relative pivot is passed with its Y flipped, as in GetGlobalBoneBoundingRect,
            // and the frame's alpha fades the white tint.
            sprite.Draw(spriteBatch, new Vector2(info.PivotX, 1f - info.PivotY), position, new Vector2(info.ScaleX * scale.X, info.ScaleY * scale.Y), rotation, Color.White * info.Alpha, 0f);
        }
    }
}
