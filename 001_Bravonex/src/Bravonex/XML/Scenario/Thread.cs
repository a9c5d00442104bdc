/*
 * Runs a group of child components as a named side thread of the main thread. The constructor
 * builds components from every child element through Factory. StepContent creates one content per
 * component and steps each with the state on construction; Forward steps them all forward in
 * order, and Backward steps them back in reverse order so later changes are undone first.
 * CreatePlay pushes every content into a procedure marked as completed, wraps it in a NonStepPlay,
 * and assigns it to the thread of this name, creating the thread when absent.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class Thread : XContentBase, XAssetContent, XContent
    {
        private string name;
        private List<XComponent> components;

        public Thread(XElement e, NovelManager manager, ConstantValueTable table) : base(e, manager, table)
        {
            // name
            name = e.AttributeNNStrictString("name");

            // components
            components = Factory.CreateComponents(e.Elements(), manager, table).ToList();
        }

        // XAssetContent
        public IContent CreateContent()
        {
            return new ContentBase<Thread>(this);
        }

        public IStepContent CreateStep(State state)
        {
            return new StepContent(this, state);
        }

        /// <summary>
        /// The nest argument is ignored; each component is reserved with int.MaxValue, so
        /// preloading under a thread has no depth limit from the caller.
        /// </summary>
        public void Reserve(int nest)
        {
            foreach (XComponent component in components)
            {
                component.Reserve(int.MaxValue);
            }
        }

        /// <summary>
        /// Loading is forwarded to each child component with the same flags.
        /// </summary>
        public override void Load(bool isForward, bool isPlaying)
        {
            foreach (XComponent component in components)
            {
                component.Load(isForward, isPlaying);
            }
        }

        public class StepContent : StepContentBase, ITextStepContent
        {
            private Thread thread;
            private State state;
            private List<IContent> list;

            public StepContent(Thread thread, State state)
            {
                this.thread = thread;
                this.state = state;
                this.list = thread.components.Select(c => c.CreateContent()).ToList();

                // init
                foreach (IContent content in list)
                {
                    content.OnStep(state);
                }
            }
            
            // override

            public override bool Forward()
            {
                foreach (IContent content in list)
                {
                    content.Step.ForwardWrapper();
                }
                return true;
            }

            public override bool Backward()
            {
                // Reverse order undoes effects last-in first-out: with components A then B
                // applied, B is undone before A.
                foreach (IContent content in Enumerable.Reverse(list))
                {
                    content.Step.BackwardWrapper();
                }
                return true;
            }

            public override ActionBehaviour CreatePlay()
            {
                // is Completed = true
                StepProcedure<IContent> procedure = new StepProcedure<IContent>(state);
                foreach (IContent c in list)
                {
                    procedure.Push(c);
                }
                // Set only after every content has been pushed, so the procedure holds the full
                // list before it counts as completed.
                procedure.IsCompleted = true;

                // NonStepPlay
                NonStepPlay<IContent> playAction = new NonStepPlay<IContent>(procedure);

                // send
                BravonexMainThread mainThread = thread.manager.MainThread;
                // Threads are looked up by name, so a later Thread element with the same name
                // replaces that thread's play action.
                BravonexThread thr = mainThread.FindThread(thread.name);
                if (thr == null)
                {
                    thr = mainThread.AddThread(thread.name);
                }
                
                thr.PlayAction = playAction;


                // Returns no play action of its own; the work is handed to the named thread.
                return null;
            }
        }
    }
}
