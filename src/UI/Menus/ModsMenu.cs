/*
 * Builds the mods screen, which has two parts. The upper list holds mods found in the local mods
 * folder and in directories reported by the Workshop handler. The lower box holds upload
 * candidates read from JSON files in a Workshop folder under the user-data path. Build lays out
 * both boxes and scans for mods, and if a mod was already picked it reselects it so its candidates
 * are rebuilt. SelectMod asks the Workshop handler whether the mod's folder has a published file
 * id, and from that offers each candidate as an update to that id or as a new item. Update sends
 * mouse input to the candidate box in that box's local coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.IO;
using SignsOfLife.Modding;
using SignsOfLife.States;
using SignsOfLife.Steam;
using SignsOfLife.Utils;

namespace SignsOfLife.UI.Menus
{
    /// <summary>
    /// Lists the local and Workshop mods. Picking one shows the Workshop candidates (the JSON
    /// files in the Workshop folder) that can publish it: a new item for a local mod, an update for
    /// one that came from the Workshop.
    /// </summary>
    internal class ModsMenu : StartMenuState.SubMenu
    {
        /// <summary>
        /// Mods in scan order, and the folder each one was read from. The folder is what the
        /// Workshop handler is asked about for a published file id.
        /// </summary>
        private List<ModInfo> _mods = new List<ModInfo>();
        private Dictionary<ModInfo, string> _modDirectories = new Dictionary<ModInfo, string>();
        /// <summary>
        /// Kept across rebuilds; null until a mod is picked.
        /// </summary>
        private ModInfo _currentModInfo;
        private PanelBox _candidateBox;
        private Rectangle _candidateRect;

        public ModsMenu(StartMenuState state) : base(state, "Mods")
        {
        }

        public static string GetWorkshopDirectory()
        {
            // Falls back to the working directory when the environment variable is unset, giving a
            // Workshop folder relative to it.
            string userData = Environment.GetEnvironmentVariable("SIGNS_OF_LIFE_USER_DATA") ?? ".";
            return Path.Combine(userData, "Workshop");
        }

        public override void Build()
        {
            base.Build();
            Rectangle full = _boxRect;
            AddBottomButtons("Back");
            // The mod list takes the top half less 5 pixels. The candidate area starts 30 pixels
            // below the middle, leaving room for the label that DrawExtra puts 22 pixels above it.
            CreateBox(new Rectangle(full.X, full.Y, full.Width, full.Height / 2 - 5));
            _panelBox.PanelHeight = 60;
            _candidateRect = new Rectangle(full.X, full.Y + full.Height / 2 + 30, full.Width, full.Height / 2 - 30);
            // These rectangles are relative to _candidateRect, because Update and Draw pass its
            // corner as the origin. Content takes the width minus 36. The others sit in a 30-pixel
            // strip at the right: 38-pixel pieces at top and bottom, and a piece spanning between
            // them.
            _candidateBox = new PanelBox(new Rectangle(0, 0, _candidateRect.Width - 36, _candidateRect.Height),
                new Rectangle(_candidateRect.Width - 30, 0, 28, 38),
                new Rectangle(_candidateRect.Width - 30, _candidateRect.Height - 38, 28, 38),
                new Rectangle(_candidateRect.Width - 30, 38, 28, _candidateRect.Height - 76),
                new Rectangle(_candidateRect.Width - 30, 38, 28, _candidateRect.Height - 76));
            _candidateBox.PanelWidth = _candidateRect.Width - 46;
            _candidateBox.PanelHeight = 110;

            FindMods();
            foreach (ModInfo modInfo in _mods)
            {
                _panelBox.AddPanel(modInfo, ContentHandler.SpriteFont, false);
            }
            // The message is shown only when the scan found nothing.
            _message = _mods.Count == 0 ? "No mods found in " + IOHandler.FullModsPath : null;
            if (_currentModInfo != null)
            {
                SelectMod(_currentModInfo);
            }
        }

        private void FindMods()
        {
            // Both collections are cleared so a rebuild does not keep stale or duplicate entries.
            _mods.Clear();
            _modDirectories.Clear();
            List<string> directories = new List<string>();
            if (Directory.Exists(IOHandler.FullModsPath))
            {
                directories.AddRange(Directory.GetDirectories(IOHandler.FullModsPath));
            }
            if (SteamWorkshopHandler.singleton != null)
            {
                directories.AddRange(SteamWorkshopHandler.singleton.GetWorkshopModDirectories());
            }
            // Local folders are read before Workshop ones, and folders with no readable mod info
            // are skipped.
            foreach (string directory in directories)
            {
                ModInfo modInfo = ReadModInfo(directory);
                if (modInfo != null)
                {
                    _mods.Add(modInfo);
                    _modDirectories[modInfo] = directory;
                }
            }
        }

        private static ModInfo ReadModInfo(string directory)
        {
            try
            {
                // Only the first file GetFiles lists whose name is modinfo.json or modinfo.lua, in
                // any letter case, is read; the rest are ignored.
                foreach (string file in Directory.GetFiles(directory))
                {
                    string fileName = Path.GetFileName(file).ToUpperInvariant();
                    if (fileName == "MODINFO.JSON" || fileName == "MODINFO.LUA")
                    {
                        string uniqueModName, displayName, description;
                        if (fileName == "MODINFO.JSON")
                        {
                            JSONHandler.ParseJSONModInfoFromStream(file, out uniqueModName, out displayName, out description);
                        }
                        else
                        {
                            // The Lua parser takes an open stream, which the using block closes.
                            // The JSON parser takes the path.
                            using (FileStream stream = File.OpenRead(file))
                            {
                                JSONHandler.ParseLuaModInfoFromStream(stream, out uniqueModName, out displayName, out description);
                            }
                        }
                        ModInfo modInfo = new ModInfo();
                        modInfo.UniqueModName = uniqueModName;
                        modInfo.DisplayName = displayName;
                        modInfo.Description = description;
                        return modInfo;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while listing or parsing is logged and the folder yields null, so
                // one broken mod does not stop the scan.
                Logger.WriteLine("Could not read mod info in " + directory + ": " + e.Message);
            }
            return null;
        }

        private static List<WorkshopCandidateInfo> FindCandidates()
        {
            List<WorkshopCandidateInfo> candidates = new List<WorkshopCandidateInfo>();
            string directory = GetWorkshopDirectory();
            // A missing Workshop folder means no candidates, not an error.
            if (!Directory.Exists(directory))
            {
                return candidates;
            }
            // Only top-level .json files are read, so SourceDirectory is the Workshop folder
            // itself for every candidate.
            foreach (string file in Directory.GetFiles(directory, "*.json"))
            {
                try
                {
                    WorkshopCandidateInfo candidate = JSONHandler.ParseJSONWorkshopCandidateInfo(file);
                    if (candidate != null)
                    {
                        candidate.SourceDirectory = Path.GetDirectoryName(file);
                        candidates.Add(candidate);
                    }
                }
                catch (Exception e)
                {
                    // A bad file is logged and skipped; the other files still load.
                    Logger.WriteLine("Could not read workshop candidate " + file + ": " + e.Message);
                }
            }
            return candidates;
        }

        public ModInfo GetCurrentModInfo()
        {
            return _currentModInfo;
        }

        private ulong GetCurrentPublishedFileId()
        {
            string directory;
            // 0 stands for not published. That covers no mod picked, no Workshop handler, or no
            // folder recorded for the mod.
            if (_currentModInfo == null || SteamWorkshopHandler.singleton == null || !_modDirectories.TryGetValue(_currentModInfo, out directory))
            {
                return 0;
            }
            return SteamWorkshopHandler.singleton.GetPublishedFileId(directory);
        }

        /// <summary>
        /// Shows the candidates for the picked mod: edit candidates for a published mod, new-item
        /// candidates for a local one.
        /// </summary>
        public void SelectMod(ModInfo modInfo)
        {
            _currentModInfo = modInfo;
            // Cleared first, so switching mods replaces the candidate list instead of adding to
            // it.
            _candidateBox.Clear();
            // Decided once per selection. Each candidate is then added either as an update panel
            // or as a new-item panel.
            bool published = GetCurrentPublishedFileId() != 0;
            foreach (WorkshopCandidateInfo candidate in FindCandidates())
            {
                if (published)
                {
                    _candidateBox.AddPanel(candidate, ContentHandler.SpriteFont);
                }
                else
                {
                    _candidateBox.AddNewModPanel(candidate, ContentHandler.SpriteFont);
                }
            }
            // Called once, after all panels are added.
            _candidateBox.DetermineValues();
        }

        public void ConfirmUpload(WorkshopCandidateInfo candidateInfo)
        {
            PromptMenu prompt = new PromptMenu("Upload \"" + candidateInfo.Title + "\" to the Steam Workshop as a new mod?");
            // Uploading starts only after the player confirms. The progress prompt has no buttons
            // and is added before the upload call.
            prompt.AttachConfirmPressedHandler(delegate
            {
                PromptMenu uploadMenu = new PromptMenu("Uploading data to Steam Workshop");
                uploadMenu.IsUploadingWorkshop = true;
                uploadMenu._showAcceptButton = false;
                uploadMenu._showCancelButton = false;
                _state.AddPopup(uploadMenu);
                if (SteamWorkshopHandler.singleton != null)
                {
                    SteamWorkshopHandler.singleton.UploadNewItem(candidateInfo);
                }
            });
            _state.AddPopup(prompt);
        }

        public void ConfirmedEditItemWithCandidate(WorkshopCandidateInfo candidateInfo)
        {
            // Does nothing when the mod is not published or there is no Workshop handler.
            ulong publishedFileId = GetCurrentPublishedFileId();
            if (SteamWorkshopHandler.singleton != null && publishedFileId != 0)
            {
                SteamWorkshopHandler.singleton.EditItem(publishedFileId, candidateInfo);
            }
        }

        public override void Update(GameTime gameTime)
        {
            Vector2 candidatePos = new Vector2(_candidateRect.X, _candidateRect.Y);
            float localX = GameInput._currentMouseState.X - candidatePos.X;
            float localY = GameInput._currentMouseState.Y - candidatePos.Y;
            // Presses reach the candidate box only when over one of its buttons, while every
            // release is forwarded wherever the mouse is.
            if (GameInput.LeftPressed() && _candidateBox.IsButtonAtPoint(localX, localY))
            {
                _candidateBox.MousePressed(localX, localY);
            }
            else if (GameInput.LeftReleased())
            {
                _candidateBox.MouseReleased();
            }
            // The box gets the mouse in its own coordinates, plus its screen corner.
            _candidateBox.Update(gameTime, localX, localY, candidatePos);
            base.Update(gameTime);
        }

        protected override void DrawExtra(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Graphics._whiteSquare, _candidateRect, Color.Black * 0.5f);
            // Before a mod is picked, this label invites a choice instead of naming a mod.
            string label = _currentModInfo == null ? "Pick a mod to see its Workshop upload candidates." : "Workshop candidates for " + _currentModInfo.DisplayName + ":";
            spriteBatch.DrawString(ContentHandler.SpriteFont, label, new Vector2(_candidateRect.X, _candidateRect.Y - 22), Color.Cyan);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Draw(spriteBatch, gameTime);
            // Drawn after the base menu, at the candidate area's top-left corner.
            _candidateBox.Draw(spriteBatch, new Vector2(_candidateRect.X, _candidateRect.Y));
        }

        protected override void ButtonPressed(string label)
        {
            // Back is the only bottom button Build adds.
            if (label == "Back")
            {
                Back();
            }
        }
    }
}
