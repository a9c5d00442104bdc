/*
 * Builds the played steps for two inline word parts of a scenario: a line break and a span whose
 * children play in ignore mode. Break's step has a fixed text and no speaker, and when played
 * breaks the controller's current line. Ignore's step joins its child steps' texts once when it is
 * built, and when played runs every child's play between IgnoreStart and IgnoreEnd on the same
 * controller.
 */
using System.Xml.Linq;
using Bravonex.Class;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Scenario;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario {
  /// <summary>
  /// Line break inside a word; reserves nothing and has no undo state.
  /// </summary>
  public class Break : XAssetContent, XWordComponent {
    public Break() {}

    public ITextStepContent CreateWordStep(Bravonex.Record.State state) {
      return new StepContent();
    }
    public void Reserve(int nest) {}

    public bool CullReserve() { return true; }

    public void Load(bool isForward, bool isPlaying) {}

    public class StepContent : ITextStepContent {
      public StepContent() {}
      
      public string Text {
        get { return "\\n"; }
      }
      public string Speaker {
        get { return null; }
      }
      public bool ForwardWrapper() { return true; }
      public bool BackwardWrapper() { return true; }
      public IEnumerable<ActionBehaviour> CreatePlay(
        ITextContainer controller, WordParams param
      ) {
        // On an empty line a single space is streamed before the break, so the line is not empty;
        // the play actions of that space are returned.
        if(controller.CurrentLineIsEmpty()) {
          // The space goes through the normal stream path with the same word parameters, so it is
          // laid out like any other text.
          var message = new ObjectModel.TextMessage(new string[] {" "}, param, 0);
          var result = controller.Stream(message);
          // Streaming comes before BreakLine so that the space lands on the line being ended, not
          // on the new one.
          controller.BreakLine();
          return result;
        } else {
          controller.BreakLine();
          return Enumerable.Empty<ActionBehaviour>();
        }
      }
    }
  }

  /// <summary>
  /// Span whose children are played between IgnoreStart and IgnoreEnd and which never gives a
  /// speaker.
  /// </summary>
  public class Ignore : SpanBase, XAssetContent, XWordComponent {
    public Ignore(
      XElement e, string style, string position,
      string charset, NovelManager manager,
      ConstantValueTable table
    )
      : base(e, style, position, charset, manager, table) {}

    public ITextStepContent CreateWordStep(Bravonex.Record.State state) {
      return new MyStepContent(this, state);
    }
    
    /// <summary>
    /// Both explicit members only forward to the inherited CullReserve and Load of the span.
    /// </summary>
    bool XAssetContent.CullReserve() {
      return CullReserve();
    }

    void XAssetContent.Load(bool isForward, bool isPlaying) {
      Load(isForward, isPlaying);
    }

    public class MyStepContent : StepContent, ITextStepContent {
      string text;

      public MyStepContent(Ignore content, Bravonex.Record.State state)
        : base(content, state) {
        // Joined once here, with null texts skipped; children "a", null, "b" give "ab", and a span
        // with no children gives an empty string.
        text = Steps.Select(c => c.Text).Where(s => s != null).Aggregate(string.Empty, (a, b) => a + b);
      }
      
      public string Speaker {
        get { return null; }
      }
      
      public string Text {
        get { return text; }
      }
      
      protected override IEnumerable<ActionBehaviour> SpanPlay(
        ITextContainer controller, WordParams param
      ) {
        controller.IgnoreStart();
        // ToArray makes every child's play happen now, between the two ignore calls; a lazy
        // SelectMany would run the children only when enumerated, after IgnoreEnd.
        var result =
          Steps.SelectMany(step => step.CreatePlay(controller, param))
               .ToArray();
        controller.IgnoreEnd();
        return result;
      }
      
      IEnumerable<ActionBehaviour> ITextStepContent.CreatePlay(
        ITextContainer controller, WordParams param
      ) {
        return CreatePlay(controller, param);
      }

    }
  }
}
