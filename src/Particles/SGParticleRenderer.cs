using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Renderers;

namespace SignsOfLife.Particles
{
	/// <summary>
	/// Draws an emitter's live particles in a sprite batch of their own, in the emitter's blend mode,
	/// through the given matrix (the camera's, or identity for screen effects).
	/// </summary>
	class SGParticleRenderer : Renderer
	{
		// destination minus source, so subtractive particles darken what is behind them
		private static readonly BlendState _subtractBlendState = new BlendState
		{
			ColorBlendFunction = BlendFunction.ReverseSubtract,
			AlphaBlendFunction = BlendFunction.ReverseSubtract,
			ColorSourceBlend = Blend.SourceAlpha,
			AlphaSourceBlend = Blend.SourceAlpha,
			ColorDestinationBlend = Blend.One,
			AlphaDestinationBlend = Blend.One
		};

		private GraphicsDeviceManager _graphics;
		private SpriteBatch _spriteBatch;

		public SGParticleRenderer(GraphicsDeviceManager graphics)
		{
			_graphics = graphics;
		}

		public override void LoadContent(ContentManager content)
		{
			if (_graphics.GraphicsDevice != null)
			{
				_spriteBatch = new SpriteBatch(_graphics.GraphicsDevice);
			}
		}

		public override void RenderEmitter(Emitter emitter, ref Matrix transform)
		{
			if (_spriteBatch == null)
			{
				LoadContent(null);
			}
			RenderEmitterScreen(_spriteBatch, emitter, ref transform);
		}

		/// <summary>
		/// Each particle is the emitter's texture centred on it, Scale pixels wide, tinted by its
		/// colour and opacity and turned by its rotation.
		/// </summary>
		public static void RenderEmitterScreen(SpriteBatch spriteBatch, Emitter emitter, ref Matrix transform)
		{
			Texture2D texture = emitter.ParticleTexture;
			if (spriteBatch == null || texture == null || emitter.ActiveParticlesCount == 0)
			{
				return;
			}

			spriteBatch.Begin(SpriteSortMode.Deferred, GetBlendState(emitter.BlendMode), null, null, null, null, transform);
			Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
			Particle[] particles = emitter.Particles;
			for (int i = 0; i < emitter.ActiveParticlesCount; i++)
			{
				Particle particle = particles[i];
				Color color = new Color(particle.Colour) * MathHelper.Clamp(particle.Opacity, 0f, 1f);
				spriteBatch.Draw(texture, particle.Position, null, color, particle.Rotation, origin, particle.Scale / texture.Width, SpriteEffects.None, 0f);
			}
			spriteBatch.End();
		}

		private static BlendState GetBlendState(EmitterBlendMode blendMode)
		{
			switch (blendMode)
			{
				case EmitterBlendMode.Add:
					return BlendState.Additive;
				case EmitterBlendMode.Subtract:
					return _subtractBlendState;
				case EmitterBlendMode.None:
					return BlendState.Opaque;
				default:
					return BlendState.AlphaBlend;
			}
		}
	}
}
