// The host's part: each scene the game loads by name, as a short method that creates the scene's root objects and their serialized fields.
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Scenes
    {
        /// <summary>Points the engine stand-in at the game's folders and registers the scenes.</summary>
        public static void Setup(string saveDir)
        {
            var root = FindRoot();
            Application.dataPath = Path.Combine(root, "001_Bravonex", "Data");
            Resources.Root = Path.Combine(root, "001_Bravonex", "Resources");
            Application.persistentDataPath = saveDir;
            Directory.CreateDirectory(saveDir);
            JavaPlugins.JavaPluginRegistry.RegisterAll();
            Engine.RegisterScene("Splash", Splash);
            Engine.RegisterScene("Title", Title);
            Engine.RegisterScene("Album", Album);
            Engine.RegisterScene("Novel", Novel);
            Engine.RegisterScene("NovelExample", NovelExample);
            Engine.RegisterScene("GalleryExample", GalleryExample);
        }

        static string FindRoot()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "001_Bravonex"))) return d.FullName;
            throw new DirectoryNotFoundException("001_Bravonex");
        }

        /// <summary>The UI root every scene has: a screen-sized canvas with ralviRenRoot.</summary>
        static GameObject Canvas()
        {
            return Views.Create("<GameObject name='Canvas'><RectTransform sizeDelta='" + UnityEngine.Screen.width + "," + UnityEngine.Screen.height + "' /><Canvas /><ralviRenRoot /></GameObject>");
        }

        /// <summary>A scene's screen: a view from Resources put under the canvas.</summary>
        static GameObject Screen(GameObject canvas, string view)
        {
            var prefab = Resources.Load<GameObject>(view);
            var obj = (GameObject)Object.Instantiate(prefab, canvas.transform);
            obj.name = prefab.name;
            return obj;
        }

        static void Splash()
        {
            Canvas();
            Views.Create("<GameObject name='StartUp'><TaltalioStartUp dailyBonusPanelPrefab='res:DailyBonusPanel' jewelGainDialogPrefab='res:JewelGainDialog' /></GameObject>");
        }

        static void Title()
        {
            var canvas = Canvas();
            Screen(canvas, "Opening/Opening");
            Screen(canvas, "Title/TitleScreen");
        }

        static void Album()
        {
            Screen(Canvas(), "Album/AlbumScreen");
        }

        /// <summary>The game's story: its novel controller, panels and menu in one view.</summary>
        static void Novel()
        {
            Screen(Canvas(), "NovelScene/NovelScreen");
        }

        /// <summary>The engine's example: its controller with its serialized defaults (index.xml, the index's start script).</summary>
        static void NovelExample()
        {
            Views.Create("<GameObject name='NovelExample'><NovelExampleController remoteRoot='http://localhost' indexPath='index.xml' startScript='' loadFromFile='false' /></GameObject>");
        }

        /// <summary>The asset manager's example: its controller on a sprite, pointed at the gallery's remote root on the game server.</summary>
        static void GalleryExample()
        {
            Views.Create("<GameObject name='GalleryExample'><SpriteRenderer /><GalleryExampleController remoteRoot='http://127.0.0.1:5080/sakuya_resource' indexPath='index.gallery.xml' /></GameObject>");
        }
    }
}
