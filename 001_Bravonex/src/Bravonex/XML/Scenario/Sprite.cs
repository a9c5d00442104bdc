/*
 * Places or moves a named sprite inside a parent layer. Init turns the x and y attributes (default
 * 0,0) from pixel coordinates with a top-left origin into units centred on the screen with y
 * pointing up. It also resolves the sort index from the attribute or from an existing record
 * sprite. Forward writes the position and index into the state's record layer, creating the record
 * when absent and remembering the previous values, and Backward removes a new record or restores
 * those values. CreatePlay applies the same values to the live sprite found in the manager's
 * object set.
 */
using System.Xml.Linq;
using Bravonex;
using UnityEngine;
using Bravonex.Helper;
using ObjectModel;
using Bravonex.Scenario;
using Bravonex.Class;
using Bravonex.Record;

namespace Bravonex.XML.Scenario
{
    public class Sprite : XContentBase, XAssetContent, XContent
    {
        private string name;
        private string parent;
        private Evaluate<Vector2> pos;
        private Evaluate<int?> index;

        /// <summary>
        /// The name is required, and the parent passed in by the caller names the layer the sprite
        /// belongs to.
        /// </summary>
        public Sprite(XElement e, NovelManager manager, ConstantValueTable table, string parent) : base(e, manager, table)
        {
            name = e.AttributeNNStrictString("name");
            this.parent = parent;
            pos = new EvaluateVector2(e.AttributeString("x"), e.AttributeString("y"), Vector2.zero);
            index = new EvaluateNInt(e.AttributeString("index"));
        }

        // XAssetContent
        public IContent CreateContent()
        {
            return new ContentBase<Sprite>(this);
        }

        public IStepContent CreateStep(State state)
        {
            return new StepContent(this, state);
        }

        public void Reserve(int nest)
        {
        }
        
        public override bool CullReserve()
        {
            return true;
        }

        public class StepContent : StepContentBase, ITextStepContent
        {
            private Sprite sprite;
            private State state;
            private Vector2 pos;
            private int index;
            private bool newSprite;
            private Vector2 prevPos;
            private int prevIndex;

            public StepContent(Sprite sprite, State state)
            {
                this.sprite = sprite;
                this.state = state;
            }

            // === helpers ===

            private Record.Sprite FindRecordSprite()
            {
                // Returns null when either the parent layer or the named sprite is missing from
                // the main record set.
                Record.Layer layer = state.MainSet.Find(sprite.parent);
                return layer != null ? layer.Find(sprite.name) : null;
            }

            /// <summary>
            /// Assumes the parent layer exists in the record set, as does RemoveRecordSprite.
            /// </summary>
            private void AddRecordSprite(Record.Sprite _sprite)
            {
                Record.Layer layer = state.MainSet.Find(sprite.parent);
                layer.Add(_sprite);
            }

            private void RemoveRecordSprite()
            {
                Record.Layer layer = state.MainSet.Find(sprite.parent);
                layer.Remove(sprite.name);
            }

            // === inits ===

            public void Init()
            {
                // position
                pos = (sprite.pos.Eval() - sprite.manager.Index.Resolution * 0.5f) / Utility.PixelsToUnits;
                // Example with resolution 1280x720 and x=640, y=0: subtracting the half resolution
                // gives (0,-360), dividing by PixelsToUnits scales it, and flipping y gives (0,
                // 360/PixelsToUnits), the top centre.
                pos.y = -pos.y;

                // index
                int? index = sprite.index.Eval();
                Record.Sprite rSprite = FindRecordSprite();
                if (rSprite != null)
                {
                    prevPos = rSprite.Origin;
                    prevIndex = rSprite.SortingIndex;
                    // An existing sprite without an index attribute keeps its previous sort index.
                    this.index = index.HasValue ? index.Value : prevIndex;
                }
                else
                {
                    newSprite = true;
                    if (!index.HasValue)
                    {
                        // A sprite that is not yet in the record must be given an index.
                        throw new UnityException("You must assign index of layer: " + sprite.name);
                    }
                    this.index = index.Value;
                }
            }

            // === overrides ===

            public override bool Forward()
            {
                // Init runs on every Forward, so newSprite and the previous values come from the
                // record as it stands at that moment; Backward relies on them and so must follow a
                // Forward.
                Init();
                Record.Sprite rSprite;

                if (newSprite)
                {
                    rSprite = new Record.Sprite(sprite.name, index);
                    AddRecordSprite(rSprite);
                }
                else
                {
                    rSprite = FindRecordSprite();
                    rSprite.SortingIndex = index;
                }
                
                rSprite.Origin = pos;

                return true;
            }

            public override bool Backward()
            {
                // A sprite created by Forward is removed; otherwise the origin and sort index
                // saved by Init are put back.
                if (newSprite)
                {
                    RemoveRecordSprite();
                }
                else
                {
                    Record.Sprite rSprite;
                    rSprite = FindRecordSprite();
                    rSprite.Origin = prevPos;
                    rSprite.SortingIndex = prevIndex;
                }
                return true;
            }

            public override ActionBehaviour CreatePlay()
            {
                BravonexLayer layer = sprite.manager.ObjectSet.FindLayer(sprite.parent);
                SpriteInterface instance = layer.FindSprite(sprite.name);
                if (instance == null)
                {
                    // The live sprite is given the record index times three, so record index 2
                    // becomes 6.
                    instance = new SpriteAttribute(sprite.name, index * 3, layer);
                }

                // override by record
                instance.Variables.Index = index * 3;
                instance.Variables.PositionOrigin = pos;

                // Returns no play action of its own.
                return null;
            }
        }
    }
}
