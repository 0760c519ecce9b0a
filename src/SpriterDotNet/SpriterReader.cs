// Completes the game's SpriterDotNet fork.
using System;
using System.Collections.Generic;

namespace SpriterDotNet
{
	/// <summary>
	/// Parses Spriter data with the first parser that accepts it, then runs every preprocessor.
	/// </summary>
	public class SpriterReader
	{
		public static readonly SpriterReader Default = new SpriterReader();

		public List<ISpriterParser> Parsers = new List<ISpriterParser> { new XmlSpriterParser() };
		public List<ISpriterPreprocessor> Preprocessors = new List<ISpriterPreprocessor> { new SpriterInitPreprocessor() };

		public Spriter Read(string data)
		{
			foreach (ISpriterParser parser in Parsers)
			{
				if (!parser.CanParse(data))
				{
					continue;
				}

				Spriter spriter = parser.Parse(data);
				foreach (ISpriterPreprocessor preprocessor in Preprocessors)
				{
					preprocessor.Preprocess(spriter);
				}
				return spriter;
			}

			throw new FormatException("No Spriter parser accepts this data.");
		}
	}
}
