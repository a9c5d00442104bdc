/*
 * Title-screen panel that wires the new game, continue and load buttons. Continue is removed when
 * there is no autosave, and load is removed when no save file exists. New game asks for
 * confirmation first if an autosave exists. Each path into play goes through StartGame, which
 * fades to black and loads the Novel scene.
 */
using UnityEngine;
using ralviRen;
using NovelData;
using NovelUI;
using UnityEngine.UI;

public class NewGameOrContinuePanel : MonoBehaviour {
    [SerializeField] private Button newGameButton;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button loadDataButton;
    [SerializeField] private GameObject saveLoadPanelPrefab;

    private void Awake() {
        newGameButton.onClick.AddListener(delegate() {
            //データ消去確認
            if( SaveManager.Instance.IsIndividualDataExist( SaveManager.AutoSaveLoadNumber ) )
            {
                // When an autosave exists, the game starts only from this dialog's OK button.
                new ralviRenDialogBuilder()
                    .SetBody( LULocalization.Get( "newgame_confirm_title" ) )
                    .AddButton( LULocalization.Get( "OK" ), delegate()
                    { 
                        StartGame(); 
                        return true; 
                    } )
                    .AddCancelButton( LULocalization.Get( "Cancel" ) )
                    .Build();
            }
            else
            {
                StartGame();                
            }
        });
        //UIブロック
        if (!SaveManager.Instance.IsIndividualDataExist(SaveManager.AutoSaveLoadNumber)) {
            Destroy(continueButton.gameObject);
        } else {
            continueButton.onClick.AddListener(delegate() {
                //ロード設定値セット
                BaseNovelController.Load = true;
                // These static settings are set before StartGame, so they outlive the scene change
                // and point at the autosave slot.
                BaseNovelController.SaveSlot = SaveManager.AutoSaveLoadNumber;
                StartGame();
            });
        }
        //UIブロック
        if (!SaveManager.Instance.LoadFileExist) {
            Destroy(loadDataButton.gameObject);
        } else {
            loadDataButton.onClick.AddListener(delegate() {
                // Opens the save/load panel under the same parent as this panel, then removes this
                // panel.
                ralviRenTools.AddChild(transform.parent.gameObject, saveLoadPanelPrefab);
                Destroy(gameObject);
            });
        }
    }

    public void StartGame() {
        // The scene loads when the 5-second fade ends, or sooner if a click skips it; any music
        // fades out over 3 seconds.
        ralviRenScreenFading.Create(ralviRenRoot.Root).ScreenColor(Color.black).OnFadingFinish(delegate() {
            Application.LoadLevel("Novel");
        }).SkipOnClick().FadeOut(5.0f);
        if( MultiSceneSound.Instance != null )
        {
            ( MultiSceneSound.Instance as NovelMultiSceneSound ).FadeOutAndDestroy( 3.0f );
        }
    }
}
