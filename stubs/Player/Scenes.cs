// Stand-in for the Unity player's scenes (the project's .unity files are not here): builds the root objects that the
// scripts reach through _instance, instance() or FindObjectOfType, as the scenes held them. Scenes are not
// rebuilt beyond that: the views themselves come from the prefab layouts, as the scripts spawn them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        /// <summary>Starts the program as the Unity player does: load-time methods, then the first scene.</summary>
        public static void Boot()
        {
            Engine.Reset();
            Engine.SceneBuilder = Build;
            Resources.PrefabBuilder = PathologicalGames.PrefabLoader.LoadResource;
            // All of these run before the first scene, whatever their load type. Unity runs the
            // default AfterSceneLoad ones after the scene has loaded.
            foreach (MethodInfo m in typeof(main).Assembly.GetTypes()
                         .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)))
                m.Invoke(null, null);
            Build("Launch");
        }

        public static bool Build(string scene)
        {
            roots.Clear();
            switch (scene)
            {
                case "Launch": Launch(); break;
                case "SampleScene": Sample(); break;
                default: return false;
            }
            foreach (GameObject go in roots) go.SetActive(true);
            return true;
        }

        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>An object of the scene; the roots stay inactive until the whole scene is built, so that
        /// every Awake finds the objects it looks up, as at a Unity scene load.</summary>
        static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.layer = RalneNex.UIFactory.UILayer;
            if (parent != null) go.transform.SetParent(parent, false);
            else
            {
                go.SetActive(false);
                roots.Add(go);
            }
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        static UILabel Label(string name, Transform parent, string text)
        {
            UILabel label = Obj(name, parent, typeof(UILabel)).GetComponent<UILabel>();
            label.text = text;
            return label;
        }

        /// <summary>The UI root with its camera: world units are screen pixels around the centre.</summary>
        static Transform UIRoot()
        {
            GameObject root = Obj("UIRoot", null, typeof(UIRoot));
            GameObject cam = Obj("Camera", root.transform);
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographicSize = Screen.height / 2f;
            camera.nearClipPlane = -10f;    // NGUI's UI camera sees from -10 to 10 around it
            camera.farClipPlane = 10f;
            cam.AddComponent<UICamera>();
            return root.transform;
        }

        /// <summary>The launch scene: the splash that fades its black cover and loads SampleScene.</summary>
        static void Launch()
        {
            Transform root = UIRoot();
            GameObject holder = Obj("main", root);
            UIWidget black = Obj("blackbg", holder.transform, typeof(UIWidget)).GetComponent<UIWidget>();
            black.SetDimensions(Screen.width, Screen.height);
            black.color = Color.black;
            holder.AddComponent<main>();
        }

        /// <summary>SampleScene: the navigation shell and the scene-wide dialogs and services.</summary>
        static void Sample()
        {
            Transform root = UIRoot();
            Obj("SceneManage", root, typeof(SceneManage));
            Obj("BlackBg", root, typeof(UIPanel), typeof(BlackBg));

            GameObject msg = Obj("MessageDlg", null, typeof(UIPanel));
            MessageDlg dlg = msg.AddComponent<MessageDlg>();
            dlg.Lab_Message = Label("Label", msg.transform, string.Empty);
            Button("EnterBtn", msg.transform, "确定", dlg, "OnBtnOk");
            Button("CancleBtn", msg.transform, "取消", dlg, "OnBtnClose");

            GameObject loading = Obj("LodingDlg", null, typeof(UIPanel));
            LodingDlg lod = loading.AddComponent<LodingDlg>();
            lod.Lab_Message = Label("Label", loading.transform, string.Empty);
            Obj("Icon", loading.transform, typeof(UISprite), typeof(RotationSelf));

            GameObject tip = Obj("TrainText", null, typeof(UIPanel));
            TrainText text = tip.AddComponent<TrainText>();
            text.Lab_Text = Label("Label", tip.transform, string.Empty);
            Obj("CloseBtn", tip.transform, typeof(UISprite), typeof(BoxCollider));
            Obj("ColorManager", null, typeof(UIPanel), typeof(ColorManager));
            Obj("OnKeyBoardToggle", null, typeof(OnKeyBoardToggle));
            Obj("GameRecord", null, typeof(GameRecord));
            Obj("WriteReg", null, typeof(WriteReg));
        }

        /// <summary>A button whose click calls a method of a script, as wired in the inspector.</summary>
        static void Button(string name, Transform parent, string text, MonoBehaviour target, string method)
        {
            GameObject go = Obj(name, parent, typeof(UISprite), typeof(BoxCollider));
            go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
            Label("Label", go.transform, text);
        }
    }
}
