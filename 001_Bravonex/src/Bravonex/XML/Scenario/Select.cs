/*
 * Builds a branching choice from an XML element, where each "option" child becomes an Option
 * holding a jump target, optional invisible and disabled expressions looked up in the constant
 * table, and its text. At play time StepContent evaluates those expressions against an XSystem
 * that combines the manager's global state with the step's local values. It drops invisible
 * options and raises the manager's select-start event with the rest. Choosing an option records
 * the current position as the main thread's terminal, switches the thread to the target script
 * when one is found, and fires the shared callback. The PlayContent returned to the caller watches
 * that callback to report its end, and Reserve preloads target scripts down to a nesting depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex;
using UnityEngine;
using Bravonex.Helper;
using ObjectModel;
using Bravonex.Scenario;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.Class;

namespace Bravonex.XML.Scenario
{
    public class Select : XContentBase, XAssetContent, XContent
    {
        /// <summary>
        /// Built in document order from the "option" children, and that order is the order in which
        /// the options reach the select event.
        /// </summary>
        List<Option> options;

        /// <summary>
        /// Children not named "option" are ignored; an element with no option children gives an
        /// empty list, so the select event then receives an empty sequence.
        /// </summary>
        public Select(XElement e, NovelManager manager, ConstantValueTable table) : base(e, manager, table)
        {
            // options
            options = e.Elements("option").Select(e1 => new Option(e1, manager, table)).ToList();
        }

        // XAssetContent
        public IContent CreateContent()
        {
            return new ContentBase<Select>(this);
        }

        public IStepContent CreateStep(State state)
        {
            return new Select.StepContent(this, state);
        }

        /// <summary>
        /// nest limits how far target scripts are preloaded: with 0 nothing loads, and with 1 each
        /// direct target loads with 0.
        /// </summary>
        public void Reserve(int nest)
        {
            if (nest >= 1)
            {
                // XScript inside scenarios reserved
                foreach (Option option in options)
                {
                    // Options without a target, or whose target names no scenario script, are
                    // skipped without error.
                    if (option.Target != null)
                    {
                        Script script = table.FindScenarioScript(option.Target, manager);
                        if (script != null)
                        {
                            script.Load(nest - 1, null);
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// Holds one parsed choice; the invisible and disabled expressions stay null when their
        /// attributes are absent, and such an option then counts as visible and enabled.
        /// </summary>
        private class Option
        {
            private string target;
            private XElement invisible;
            private XElement disabled;
            private string text;

            /// <summary>
            /// Text is the value of the first direct text node only, so text inside child elements
            /// is not used, and an option with no text node gets null.
            /// </summary>
            public Option(XElement e, NovelManager manager, ConstantValueTable table)
            {
                // target
                target = e.AttributeString("target");

                // invisible
                string invisibleKey = e.AttributeStrictString("invisible");
                // A key that names no expression only logs a warning and leaves the field null, so
                // the option behaves as if the attribute were absent.
                if (invisibleKey != null)
                {
                    invisible = table.FindExpression(invisibleKey);
                    if (invisible == null)
                    {
                        Debug.LogWarning("No expression key:" + invisibleKey + " was found.");
                    }
                }

                // disabled
                string disabledKey = e.AttributeStrictString("disabled");
                if (disabledKey != null)
                {
                    disabled = table.FindExpression(disabledKey);
                    if (disabled == null)
                    {
                        Debug.LogWarning("No expression key:" + disabledKey + " was found.");
                    }
                }

                // text
                text = e.Nodes().OfType<XText>().Select(node => node.Value).FirstOrDefault();
            }

            public string Target
            {
                get { return target; }
            }

            public string Text
            {
                get { return text; }
            }
            
            /// <summary>
            /// Evaluated on each call against the given system, so the result follows the variable
            /// values at the moment the options are built.
            /// </summary>
            public bool Invisible(XSystem system)
            {
                if (invisible == null)
                {
                    return false;
                }

                return new VariableBool(system.Parse(invisible)).Eval();
            }

            public bool Disabled(XSystem system)
            {
                if (disabled == null)
                {
                    return false;
                }

                return new VariableBool(system.Parse(disabled)).Eval();
            }
        }

        /// <summary>
        /// Keeps one XSystem and one Callback for the life of the step, and every play of the step
        /// reuses them.
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent
        {
            private Select select;
            private XSystem system;
            private Callback callback;

            public StepContent(Select select, State state)
            {
                this.select = select;
                // make a hybrid state of global state and local state
                system = new XSystem(select.manager.GlobalState, state.LocalValues);
                callback = new Callback();
            }

            public override bool Forward()
            {
                return false;
            }

            public override bool Backward()
            {
                return true;
            }

            /// <summary>
            /// The callback is cleared first because the same Callback instance is shared by every
            /// play of this step.
            /// </summary>
            public override ActionBehaviour CreatePlay()
            {
                // callback
                callback.Clear();

                // actions
                var actions = select.options.Select(delegate(Option option)
                {
                    // The projection is deferred, so invisibility and disabled state are evaluated
                    // only when the event handler enumerates the sequence, and again on each
                    // enumeration; invisible options become null entries that are filtered out,
                    // while disabled ones are still passed with their enabled flag set to false.
                    if (option.Invisible(system))
                    {
                        return null;
                    }

                    return new Bravonex.Scenario.Option(option.Text, !option.Disabled(system), delegate()
                    {
                        // With no target, or an unknown script, choosing the option only completes
                        // the callback, so play continues in the current script.
                        if (option.Target != null)
                        {
                            Script targetScript = select.table.FindScenarioScript(option.Target, select.manager);
                            if (targetScript != null)
                            {
                                // before jumping , register a terminal to a main thread
                                BravonexMainThread mainThread = select.manager.MainThread;
                                // The terminal stores the current scenario id, script id and this
                                // content's id, and it must be set before SetScenario, because
                                // after that call mainThread.Script refers to the target.
                                mainThread.Terminal = new Point(mainThread.Script.Scenario.Id, mainThread.Script.Id, select.ContentId);
                                mainThread.SetScenario(targetScript);
                            }
                        }
                        // Marks the play as finished, which PlayContent reports through HasEnded.
                        callback.Call();
                    });
                });

                // select event
                select.manager.OnSelectStart.Call(actions.Where(option => option != null));

                return new PlayContent(callback);
            }

            /// <summary>
            /// Update and Skip do nothing, so the play ends only when an option's action calls the
            /// callback.
            /// </summary>
            public class PlayContent : ActionBehaviour
            {

                private Callback callback;
                public PlayContent(Callback callback)
                {
                    this.callback = callback;
                }
                
                public bool HasEnded
                {
                    get { return callback.Status; }
                }

                public void Update()
                {

                }

                public void Skip()
                {

                }

                /// <summary>
                /// Actions added here are registered on the shared callback.
                /// </summary>
                public void AddCallBack(System.Action action)
                {
                    callback.AddAction(action);
                }
            }
        }
    }
}
