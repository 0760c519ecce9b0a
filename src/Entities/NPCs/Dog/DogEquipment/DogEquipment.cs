/*
 * A gun turret item that rides on a dog NPC, turns toward the dog's target and fires 9mm rounds at
 * it. The constructor loads a sprite sheet and two skeletal animations, then hides one bone in
 * both. UpdateAttached and DrawAttached take the carrying dog as an argument and read its body
 * bone, flip state and position. UpdateAttached advances the turret animation, turns the barrel
 * and spawns projectiles; DrawAttached draws a harness and the rotated turret at the dog's body
 * bone. A shot starts the "fire" animation, and no new shot is taken until the keyframe handler
 * returns to "default".
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Demina;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.NPCs.Dog.DogEquipment {
    class DogEquipment: InventoryItem {
        public DogEquipment(): base(0f, 0f, ContentHandler.GetItemTextureBounds("dog_ball")) {
            Name = "Dog Turret";
            Description = "A dog turret";
            // The item texture set by the base constructor is replaced by the cannon sprite sheet,
            // which the harness bounds below are read from.
            Texture = ContentHandler.getTextureDictionary(_compiledTextureDictPath).Texture;
            _harnessTextureBounds = ContentHandler.getTextureBounds(_harnessTextureName, _compiledTextureDictPath);

            _animationPlayer = new AnimationPlayer();
            _animationPlayer.KeyframeTriggerEvent += new KeyframeTriggerEventHandler(KeyframeTriggerEvent);
            AddAnimation("default", ContentHandler.GetAnimation("Animations/DogEquipment/dog_energycannon_default"));
            AddAnimation("fire", ContentHandler.GetAnimation("Animations/DogEquipment/dog_energycannon_fire"));
            _animationPlayer.StartAnimation("default", false);

            // Must follow the AddAnimation calls, since Hide only changes animations already in
            // _animations.
            Hide("originThing");
        }
        
        /// <summary>
        /// Ends a shot: when the "fire" animation reports completion, the turret returns to
        /// "default", which lets UpdateAttached fire again. So the fire animation's length sets the
        /// rate of fire.
        /// </summary>
        protected virtual void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e) {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "fire") {
                _animationPlayer.StartAnimation("default", false);
            }
        }
        
        public void UpdateAttached(GameTime gameTime, DogNPC dog) {
            _animationPlayer.Update(gameTime);
            
            // Pivot point: the dog's body bone, mirrored in X by the dog's flip state.
            int barrelBoneIndex = dog._animationPlayer.GetBoneTransformIndex(_boneAttachName);
            BoneTransformation barrelBoneTransformation = dog._animationPlayer.BoneTransformations[barrelBoneIndex];
            Vector2 oppositeRotationCenter = new Vector2(dog.X + dog._animationOffsetX, dog.Y + dog._animationOffsetY);
            
            if (dog.IsFlipped) {
                oppositeRotationCenter.X += barrelBoneTransformation.Position.X;
            } else {
                oppositeRotationCenter.X -= barrelBoneTransformation.Position.X;
            }
            
            // Barrel point, taken from the turret's own skeleton; it is later rotated around the
            // pivot to find where bullets spawn.
            int barrelBoneIndex2 = _animationPlayer.GetBoneTransformIndex(_barrelBoneName);
            BoneTransformation barrelBoneTransformation2 = _animationPlayer.BoneTransformations[barrelBoneIndex2];
            Vector2 rotationCenter = new Vector2(dog.X + dog._animationOffsetX, dog.Y + dog._animationOffsetY);
            
            if (dog.IsFlipped) {
                rotationCenter.X += barrelBoneTransformation2.Position.X;
            } else {
                rotationCenter.X -= barrelBoneTransformation2.Position.X;
            }
            
            DynamicEntity target = dog.Target;
            
            if (target != null) {
                _destRotation = GeomUtils.getAimAngleRad(oppositeRotationCenter.X, oppositeRotationCenter.Y, target.CurGlobalCenter.X, target.CurGlobalCenter.Y);
            } else {
                if (dog.IsFlipped) {
                    _destRotation = (float) GeomUtils.DegreeToRadian(90d);
                } else {
                    _destRotation = (float) GeomUtils.DegreeToRadian(270d);
                }
            }
            
            // One wrap into [0, 2π]; e.g. an aim angle of -0.5 becomes about 5.78.
            if (_destRotation > Math.PI * 2) {
                _destRotation -= (float) Math.PI * 2;
            }
            
            if (_destRotation < 0f) {
                _destRotation += (float) Math.PI * 2;
            }
            
            if (_rotation != _destRotation) {
                // Turn speed is 2 radians per second, so a 16 ms frame allows 0.032 radians. If
                // the remaining gap is within that, the turret snaps onto the destination rather
                // than overshooting.
                float rotationSpeed = (float) gameTime.ElapsedGameTime.TotalMilliseconds / 1000 * 2f;
                float angleDif = GeomUtils.diffAngleDeg(_rotation, _destRotation);
                
                if (Math.Abs(angleDif) <= rotationSpeed) {
                    _rotation = _destRotation;
                } else {
                    // A positive difference from diffAngleDeg turns the turret down, a negative
                    // one turns it up.
                    if (angleDif > 0) {
                        _rotation -= rotationSpeed;
                    } else {
                        _rotation += rotationSpeed;
                    }
                }
            }

            // The arc is limited by side: 20°–160° when flipped, 200°–340° otherwise. It is
            // clamped after the turn step, so the turret never leaves its side even when the
            // target is behind the dog.
            if (dog.IsFlipped) {
                float minRot = (float) GeomUtils.DegreeToRadian(20d);
                float maxRot = (float) GeomUtils.DegreeToRadian(160d);

                if (_rotation < minRot) {
                    _rotation = minRot;
                } else if (_rotation > maxRot) {
                    _rotation = maxRot;
                }
            } else {
                float minRot = (float) GeomUtils.DegreeToRadian(200d);
                float maxRot = (float) GeomUtils.DegreeToRadian(340d);

                if (_rotation < minRot) {
                    _rotation = minRot;
                } else if (_rotation > maxRot) {
                    _rotation = maxRot;
                }
            }

            // A quarter turn in the direction set by the flip converts the stored angle into the
            // angle used to place the barrel point and aim the bullet.
            float workingRotation = _rotation;
            if (dog.IsFlipped) {
                workingRotation -= (float)Math.PI / 2;
            } else {
                workingRotation += (float)Math.PI / 2;
            }
            rotationCenter = GeomUtils.rotatePoint(rotationCenter, oppositeRotationCenter, workingRotation);
        
            // Firing requires the "default" animation, so at most one shot is fired per run of the
            // fire animation.
            if (target != null && _animationPlayer.CurrentAnimation == "default") {
                if (dog.IsFlipped) {
                    // Flipped dogs shoot only at targets to their right; the bullet heading adds π
                    // to match the mirrored barrel.
                    if (target.CurGlobalCenter.X > dog.CurGlobalCenter.X) {
                        // Shoot. :)
                        Projectile projectile = new Round_9mm(rotationCenter.X, rotationCenter.Y, 5, 5, workingRotation + (float) Math.PI, dog, 1f);
                        EntityHandler.AddTopProjectile(dog._map, projectile);
                        _animationPlayer.StartAnimation("fire", false);
                    }
                } else {
                    // Unflipped dogs shoot only at targets to their left.
                    if (target.CurGlobalCenter.X < dog.CurGlobalCenter.X) {
                        // Shoot. :)
                        Projectile projectile = new Round_9mm(rotationCenter.X, rotationCenter.Y, 5, 5, workingRotation, dog, 1f);
                        EntityHandler.AddTopProjectile(dog._map, projectile);
                        _animationPlayer.StartAnimation("fire", false);
                    }
                }
            }
        }
        
        public void DrawAttached(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, DogNPC attachedDog) {
            int barrelBoneIndex = attachedDog._animationPlayer.GetBoneTransformIndex(_boneAttachName);
            BoneTransformation barrelBoneTransformation = attachedDog._animationPlayer.BoneTransformations[barrelBoneIndex];
            // Unlike the pivot in UpdateAttached, this point also adds the bone's Y offset.
            Vector2 rotationCenter = new Vector2(attachedDog.X + attachedDog._animationOffsetX, attachedDog.Y + attachedDog._animationOffsetY + barrelBoneTransformation.Position.Y);
            if (attachedDog.IsFlipped) {
                rotationCenter.X += barrelBoneTransformation.Position.X;
            } else {
                rotationCenter.X -= barrelBoneTransformation.Position.X;
            }
            
            // The harness gets its own Begin/End batch, since the animation player's Draw below is
            // called without one open here and takes a camera transform.
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, null);
            Vector2 harnessOffset = new Vector2(0f, -2f);
            if (attachedDog.IsFlipped) {
                // When flipped, the harness is mirrored and the body bone's rotation is negated so
                // it still follows the dog's body.
                spriteBatch.Draw(Texture, rotationCenter + harnessOffset - screenGameFieldPosition, new Rectangle?(_harnessTextureBounds.Location), Color.White, -barrelBoneTransformation.Rotation, _harnessTextureBounds.Origin, 1f, SpriteEffects.FlipHorizontally, 0f);
            } else {
                spriteBatch.Draw(Texture, rotationCenter + harnessOffset - screenGameFieldPosition, new Rectangle?(_harnessTextureBounds.Location), Color.White, barrelBoneTransformation.Rotation, _harnessTextureBounds.Origin, 1f, SpriteEffects.None, 0f);
            }
            
            spriteBatch.End();
            // Drawing adds a half turn when flipped and always a quarter turn, mapping the stored
            // angle onto the turret art.
            float drawRotation = _rotation;
            if (attachedDog.IsFlipped) {
                drawRotation += (float) Math.PI;
            }
            drawRotation += (float) Math.PI / 2;
            
            _animationPlayer.Draw(spriteBatch, rotationCenter - screenGameFieldPosition, attachedDog.IsFlipped, false, drawRotation, Color.White, Vector2.One, SpaceGame.GetCamera().get_transformation());
        }
        
        /// <summary>
        /// Animations must go through here rather than straight to the player, or Hide will not
        /// reach them.
        /// </summary>
        public void AddAnimation(string animationName, Animation animation) {
            _animationPlayer.AddAnimation(animationName, animation);
            _animations.Add(animation);
        }
        
        /// <summary>
        /// Looks up the bone index by name once, then marks that bone hidden in every keyframe of
        /// every animation in _animations.
        /// </summary>
        public void Hide(string boneName) {
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            
            foreach (Animation animation in _animations) {
                foreach (Keyframe keyframe in animation.Keyframes) {
                    foreach (Bone bone in keyframe.Bones) {
                        if (bone.SelfIndex == boneIndex) {
                            bone.Hidden = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sprite sheet shared by the turret texture and the harness bounds.
        /// </summary>
        private static string _compiledTextureDictPath = "SpriteSheets/Animations/dogEnergyCannonDict";
        /// <summary>
        /// Bone on the dog's skeleton that the turret pivots around.
        /// </summary>
        private static string _boneAttachName = "dog_body";
        /// <summary>
        /// Bone on the turret's skeleton marking the barrel tip.
        /// </summary>
        private static string _barrelBoneName = "energy_barrel";
        private static string _harnessTextureName = "dog_energy_cannon";
        
        private TextureBounds _harnessTextureBounds;
        
        private List<Animation> _animations = new List<Animation>();
        private AnimationPlayer _animationPlayer;

        /// <summary>
        /// Angle the turret turns toward, kept in [0, 2π] once set in UpdateAttached.
        /// </summary>
        private float _destRotation;
    }
}
