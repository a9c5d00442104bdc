/*
 * Switches to another scene: the constructor reads the required scene id, and Forward and Backward
 * leave the record state untouched. CreatePlay first interrupts the main thread's current play
 * action and only then raises the manager's scene-switch event with the id, returning no play
 * action.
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
    public class Switch : XContentBase, XAssetContent, XContent
    {
        private string sceneId;

        public Switch(XElement e, NovelManager manager, ConstantValueTable table) : base(e, manager, table)
        {
            sceneId = e.AttributeNNStrictString("scene");
        }

        // XAssetContent
        public IContent CreateContent()
        {
            return new ContentBase<Switch>(this);
        }

        public IStepContent CreateStep(State state)
        {
            return new StepContent(this, state);
        }

        public void Reserve(int nest)
        {
        }

        public class StepContent : StepContentBase, ITextStepContent
        {
            private Switch sw;

            public StepContent(Switch sw, State state)
            {
                this.sw = sw;
            }
            
            public override bool Forward()
            {
                return true;
            }

            public override bool Backward()
            {
                return true;
            }

            public override ActionBehaviour CreatePlay()
            {
                // Interrupting first stops the running action before the event handlers start the
                // switch.
                sw.manager.MainThread.PlayAction.Interrupt();
                sw.manager.OnSwitchScene.Call(sw.sceneId);
                return null;
            }
        }
    }
}
