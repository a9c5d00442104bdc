// The novel scene's start flags, which the title and save/load panels set before loading "Novel";
// a part of their own so that those panels build before the rest of the controller does.
namespace NovelUI {
  public partial class BaseNovelController {

    #region Static Variable

    public static bool Load = false;
    public static int SaveSlot = 0;
    public static bool Jump = false;
    public static string JumpScenarioName;

    #endregion

  }
}
