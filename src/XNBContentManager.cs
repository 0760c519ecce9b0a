using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife
{
    /// <summary>
    /// A content manager whose only asset is the .xnb data in the given stream, whatever name is
    /// asked for; used for particle effects that mods ship as raw .xnb files.
    /// </summary>
    class XNBContentManager : ContentManager
    {
        private readonly MemoryStream _stream;

        public XNBContentManager(MemoryStream stream, GraphicsDevice graphicsDevice) : base(new GraphicsServiceProvider(graphicsDevice))
        {
            _stream = stream;
        }

        protected override Stream OpenStream(string assetName)
        {
            // A copy, so the reader disposing it leaves the caller's stream intact.
            return new MemoryStream(_stream.ToArray(), false);
        }

        private class GraphicsServiceProvider : IServiceProvider, IGraphicsDeviceService
        {
            private readonly GraphicsDevice _graphicsDevice;

            public GraphicsServiceProvider(GraphicsDevice graphicsDevice)
            {
                _graphicsDevice = graphicsDevice;
            }

            public GraphicsDevice GraphicsDevice
            {
                get { return _graphicsDevice; }
            }

            public event EventHandler<EventArgs> DeviceCreated;
            public event EventHandler<EventArgs> DeviceDisposing;
            public event EventHandler<EventArgs> DeviceReset;
            public event EventHandler<EventArgs> DeviceResetting;

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IGraphicsDeviceService) ? this : null;
            }
        }
    }
}
