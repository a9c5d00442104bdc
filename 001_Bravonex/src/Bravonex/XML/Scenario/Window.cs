/*
 * Opens, restyles or closes a named message window, using the main window name by default. The
 * close attribute is inverted into isOpen, the style defaults to "default" only when opening, and
 * the duration is read in milliseconds with a default of 0. GetImage resolves the style into a
 * WindowStyle and an optional image, and both Reserve (for preloading) and CreatePlay use it.
 * StepContent.Forward saves the previous style and then adds, updates or removes the window record
 * in the state's window set; Backward uses that saved style to restore it. CreatePlay finds or
 * creates the text container in the main window layer, applies the style, and returns the show or
 * hide counter.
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
    public class Window : XContentBase, XAssetContent, XContent
    {
        private bool isOpen;
        private string name;
        private string style;
        private Evaluate<int> duration;

        public Window(XElement e, NovelManager manager, ConstantValueTable table) : base(e, manager, table)
        {
            // isOpen
            isOpen = !e.AttributeBool("close", false);

            // name
            name = e.AttributeStrictString("name", Utility.MainWindowName);

            // style
            style = e.AttributeString("style", isOpen ? "default" : null);

            // duration
            duration = new EvaluateInt(e.AttributeString("duration"), 0);
        }

        // XAssetContent
        public IContent CreateContent()
        {
            return new ContentBase<Window>(this);
        }

        public IStepContent CreateStep(State state)
        {
            return new StepContent(this, state);
        }

        /// <summary>
        /// With no style, for example when closing without a style attribute, both the style and
        /// the image are null.
        /// </summary>
        private StyleTable.WindowStyle GetImage(out ImageInterface image)
        {
            if (style == null)
            {
                image = null;
                return null;
            }

            StyleTable.WindowStyle wStyle = table.FindWindowStyle(style);
            // A style without an image still returns the style, with a null image.
            if (wStyle.Image != null)
            {
                XElement eImage = table.FindImage(wStyle.Image);
                image = ImageFactory.Create(eImage, manager);
            }
            else
            {
                image = null;
            }

            return wStyle;
        }

        public void Reserve(int nest)
        {
            // preload images
            ImageInterface image = null;
            GetImage(out image);
            if (image != null)
            {
                image.Reserve();
            }
        }

        public override void Load(bool isForward, bool isPlaying)
        {
        }

        public class StepContent : StepContentBase, ITextStepContent
        {
            private Window window;
            private State state;
            private float duration;
            private string prevStyle;

            public StepContent(Window window, State state)
            {
                this.window = window;
                this.state = state;
            }

            // === helpers ===

            private Record.Window FindWindow()
            {
                // Window records live in the window set's layer found with a null key.
                Record.Layer layer = state.WindowSet.Find(null);
                return layer != null ? layer.FindWindow(window.name) : null;
            }

            private void AddWindow(Record.Window _window)
            {
                state.WindowSet.Find(null).Add(_window);
            }

            private void RemoveWindow()
            {
                state.WindowSet.Find(null).RemoveWindow(window.name);
            }

            // === overrides ===

            public override bool Forward()
            {
                // Converts milliseconds to seconds, so 500 becomes 0.5.
                duration = window.duration.Eval() * 0.001f;

                // preserve prev style
                Record.Window prevWindow = FindWindow();
                // The saved style is what Backward restores; a null value makes Backward treat the
                // window as not having existed before.
                if (prevWindow != null) prevStyle = prevWindow.Style;

                // override
                if (window.isOpen)
                {
                    Record.Window rWindow = FindWindow();
                    if (rWindow == null)
                    {
                        rWindow = new Record.Window(window.name);
                        rWindow.Style = window.style;
                        AddWindow(rWindow);
                    }
                    else
                    {
                        rWindow.Style = window.style;
                    }
                }
                else
                {
                    RemoveWindow();
                }

                return true;
            }

            public override bool Backward()
            {
                // Four cases: an open with a prior style restores that style, and an open without
                // one removes the window; a close with a prior style recreates the window with it,
                // and a close without one does nothing.
                if (window.isOpen)
                {
                    if (prevStyle != null)
                    {
                        Record.Window rWindow = FindWindow();
                        rWindow.Style = prevStyle;
                    }
                    else
                    {
                        RemoveWindow();
                    }
                }
                else
                {
                    if (prevStyle != null)
                    {
                        Record.Window rWindow = new Record.Window(window.name);
                        rWindow.Style = prevStyle;
                        AddWindow(rWindow);
                    }
                }

                return true;
            }

            public override ActionBehaviour CreatePlay()
            {
                // find style
                ImageInterface image = null;
                StyleTable.WindowStyle style = window.GetImage(out image);

                // create instance
                BravonexLayer layer = window.manager.WindowSet.MainLayer();
                BravonexTextContainer instance = null;

                SpriteInterface c = layer.FindSprite(window.name);
                // create if not exists
                if (c == null)
                {
                    // The container is registered under the window name with index -1 in the main
                    // window layer.
                    SpriteAttribute attribute = new SpriteAttribute(window.name, -1, layer);
                    instance = Prefab<BravonexTextContainer>.Create(window.name, layer.gameObject);
                    attribute.Create(instance);
                }
                else
                {
                    instance = c as BravonexTextContainer;
                }

                // A null style leaves the container's current style in place.
                if (style != null)
                {
                    instance.Style = style;
                }

                // parse actions
                ICounter counter = null;

                if (window.isOpen)
                {
                    counter = instance.Show(image);
                }
                else
                {
                    counter = instance.Hide();
                }
                // The duration is set on the counter returned by Show or Hide, so showing and
                // hiding use the same timing.
                counter.Duration = this.duration;

                return counter;
            }
        }
    }
}
