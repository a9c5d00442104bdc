/*
 * The game's novel controller: the scene's BaseNovelController, reachable as NovelController.Instance
 * (the auto save and the backlog view use this name) and opening the backlog over its novel.
 */
using Bravonex;

public class NovelController : NovelUI.BaseNovelController
{
    static NovelController instance;

    /// <summary>
    /// The controller of the loaded novel scene (the last one woken).
    /// </summary>
    public static NovelController Instance {
        get {
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Stops play and opens the backlog; play resumes when the backlog is closed.
    /// </summary>
    public BacklogManager CallBacklog()
    {
        return Novel.CallBacklog();
    }
}
