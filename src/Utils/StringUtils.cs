/*
 * Text helpers: a stable string hash, key-word filling from the current key bindings, and two
 * font-measured word wraps that return the text with '\n' inserted. WrapText adds up measured word
 * widths along one run of text, while WrapText3 measures each whole candidate line, including its
 * spaces.
 */
using System;
using System.Text;
using FontStashSharp;
using SignsOfLife.IO;

namespace SignsOfLife.Utils
{
    static class StringUtils
    {
        /// <summary>
        /// FNV-1a over the UTF-8 bytes: the same id on every run and machine, because saves and
        /// data store these ids.
        /// </summary>
        public static int GetHashedIntFromString(string value)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(value))
                {
                    hash ^= b;
                    hash *= 16777619;
                }
                // The cast keeps the bits, so ids may be negative.
                return (int)hash;
            }
        }

        public static Guid GetNewUUID()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Replaces each [BINDABLE_ACTION] key word with the key bound to it, wrapped in the
        /// highlight splitter when highlight is set.
        /// </summary>
        public static string FilterKeyWords(string text, string splitter = "@", bool highlight = false)
        {
            // With no '[' no key word can match, so the enum scan is skipped.
            if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0)
                return text;

            foreach (BindableAction action in Enum.GetValues(typeof(BindableAction)))
            {
                string keyWord = "[" + action + "]";
                if (text.Contains(keyWord))
                {
                    string bound = KeyBindingsHandler.GetBoundString(action);
                    // Replace fills every occurrence, so a key word used twice is replaced twice.
                    text = text.Replace(keyWord, highlight ? splitter + bound + splitter : bound);
                }
            }
            return text;
        }

        /// <summary>
        /// Word wrap that breaks only at spaces.
        /// </summary>
        public static string WrapText(SpriteFontBase spriteFont, string text, float maxLineWidth)
        {
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                float size = spriteFont.MeasureString(word).X;
                // lineWidth > 0 keeps a first word that is too wide on the current line instead of
                // emitting an empty line; such words are not split. Widths 60 and 50 against a
                // limit of 100 break before the second word.
                if (lineWidth > 0 && lineWidth + size > maxLineWidth)
                {
                    sb.Append('\n');
                    lineWidth = 0f;
                }
                else if (lineWidth > 0)
                {
                    sb.Append(' ');
                    // The space is counted only when the word stays on the line; a break drops it.
                    lineWidth += spaceWidth;
                }
                sb.Append(word);
                lineWidth += size;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Word wrap that keeps the text's own line breaks and splits words wider than a line.
        /// </summary>
        public static string WrapText3(SpriteFontBase spriteFont, string text, float maxLineWidth)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            StringBuilder sb = new StringBuilder();
            string[] lines = text.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                    sb.Append('\n');

                string line = string.Empty;
                foreach (string word in lines[l].Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (spriteFont.MeasureString(candidate).X <= maxLineWidth)
                    {
                        line = candidate;
                        continue;
                    }

                    // line is empty here only when the first word of a source line does not fit by
                    // itself.
                    if (line.Length > 0)
                    {
                        sb.Append(line).Append('\n');
                    }
                    line = word;
                    while (line.Length > 1 && spriteFont.MeasureString(line).X > maxLineWidth)
                    {
                        // Shrinks the prefix until it fits, but never below one character, so a
                        // glyph wider than the line still advances: "abcdef" with room for four
                        // characters emits "abcd" and keeps "ef", which the next word may join.
                        int fit = line.Length - 1;
                        while (fit > 1 && spriteFont.MeasureString(line.Substring(0, fit)).X > maxLineWidth)
                            fit--;
                        sb.Append(line.Substring(0, fit)).Append('\n');
                        line = line.Substring(fit);
                    }
                }
                // Whatever is left, including a split word's tail, ends this source line.
                sb.Append(line);
            }
            return sb.ToString();
        }
    }
}
