/*
 * Base type for plants placed in the world. It has empty virtual hooks for updating, drawing, hit
 * tests, destruction, network messages and binary save data, which subclasses override.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SignsOfLife.Maps;
using SignsOfLife.Entities;
using Lidgren.Network;
using System.IO;

namespace SignsOfLife.Background
{
    class GrowingPlant
    {
        public Map _map;
        public Vector2 _baseCenter;
        public int _Id;

        public bool _isDead = false;

        public GrowingPlant(Map map, Vector2 baseCenter)
        {
            _map = map;
            _baseCenter = baseCenter;
            // Ids come from the entity id sequence, so plants and entities share one counter.
            _Id = Entity.GetNextEntityId();
            
        }

        /// <summary>
        /// Leaves _map, _baseCenter and _Id unset.
        /// </summary>
        public GrowingPlant()
        {
            
        }

        public virtual void Update(GameTime gameTime)
        {

        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition)
        {

        }

        /// <summary>
        /// Base plants never register a hit.
        /// </summary>
        public virtual bool IsPointColliding(Vector2 position)
        {
            return false;
        }

        public virtual void Destroy(bool dropItems)
        {

        }


        public virtual NetOutgoingMessage NetworkEncode(NetOutgoingMessage outmsg)
        {
            return outmsg;
        }

        public virtual void NetworkDecode(NetIncomingMessage inmsg)
        {
            
        }

        public virtual void Serialize(BinaryWriter binWriter)
        { 
        
        }

        public virtual int DeSerialize(BinaryReader binReader)
        {
            return 0;
        }
    }
}
