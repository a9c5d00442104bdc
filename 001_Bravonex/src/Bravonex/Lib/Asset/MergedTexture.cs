/*
 * Produces one texture by running a chain of merge steps, each of them a cached asset loaded
 * through its own factory. Download and Load fan out to every step's factory and use Synchronize
 * to gather their completions before calling back. Once the steps are loaded, Create lets each
 * step grow a shared rectangle and clears a temporary render target of that size. It then threads
 * that target through each step's Method in order and copies the final target into a readable
 * texture. The clear material is held in static fields shared by all instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Bravonex.Helper;
using System.Linq;

namespace Bravonex.Lib.Asset {
    /// <summary>
    /// マージしたテクスチャ
    /// </summary>
    public class MergedTexture : IAssetStorategy<Texture2D> {
        #region Method
        /// <summary>
        /// 画像統合時の挙動を定義する
        /// </summary>
        public interface IMergeMethod {
            /// <summary>
            /// バッファが初期化される前の作業
            /// </summary>
            void PreProcess();
            /// <summary>
            /// バッファのサイズを調整するのに使う
            /// </summary>
            Vector22 UpdateRect(Vector22 rect);
            /// <summary>
            /// 実際の統合作業。
            /// </summary>
            /// <param name="source"></param>
            /// <returns></returns>
            RenderTexture Method(RenderTexture source, Vector2 leftTop, Vector2 rightBottom);
            /// <summary>
            /// バッファを取得する直前の作業
            /// </summary>
            void PostProcess();
        }
        public struct Vector22 {
            public Vector2 leftTop;
            public Vector2 rightBottom;
        }
        #endregion Method



        /// <summary>
        /// One factory per step, in the given order. That order fixes both how the rectangle grows
        /// and the drawing sequence.
        /// </summary>
        private AssetFactory<IMergeMethod>[] factories;
        private string identifier;
        public MergedTexture(IEnumerable<IAssetStorategy<IMergeMethod>> storategies) {
            // At least one step is required, and an empty sequence throws.
            if (storategies.Count() == 0) {
                throw new System.Exception();
            }

            this.factories = storategies
                .Select(s => BravonexAssetCache.Instance.CreateFactoryByStorategy<IMergeMethod>(s))
                .ToArray();

            // Each step's Id is joined with '<', so the same steps in the same order map to the
            // same cache container. A different order gives a different one.
            this.identifier = "MergedTexture:" + string.Join("<", factories.Select(f => f.Id).ToArray());
        }

        public string Id { get { return this.identifier; } }
        /// <summary>
        /// True only if every step is on disk, and it stops at the first missing one.
        /// </summary>
        public bool IsOnLocal {
            get {
                foreach (var m in factories) {
                    if (m.IsOnLocal == false) {
                        return false;
                    }
                }
                return true;
            }
        }

        public long LoadSize(Texture2D asset) {
            // 一応 WebPからの生成を考慮してアロケートされた量を返す
            return asset.LoadSize();
        }

        public void Download(bool beforeLoading, Action callback, Action onError) {
            // Each step's error is routed to onError through this one shared Callback object.
            var onErrorCallback = new Callback();
            onErrorCallback.AddAction(onError);

            var sync = new Synchronize();
            // Each step takes a completion slot from functions.Add() inside the using block.
            // callback is registered on sync only after every step has taken its slot.
            using (var functions = sync.Start()) {
                foreach (var f in factories) {
                    f.Download(beforeLoading, functions.Add(), () => {
                        onErrorCallback.Call();
                    });
                }
            }
            sync.AddCallback(callback);

        }
        public void Load(AssetInstance<Texture2D> instance, Action<Texture2D> callback) {
            var instances = new List<AssetInstance<IMergeMethod>>();
            var sync = new Synchronize();
            using (var functions = sync.Start()) {
                foreach (var f in factories) {
                    // Each step is instantiated from its factory and kept in order, so Create sees
                    // the steps in the same order as factories.
                    var i = f.Create();
                    i.AddLoadCallback(functions.Add());
                    instances.Add(i);
                }
            }
            // The merged texture is built only in this sync callback, registered after every
            // step's load callback has been handed to sync.
            sync.AddCallback(()=>{
                callback.Call(Create(instances));
            });
        }
        public void Unload(Texture2D asset) {
            UnityEngine.GameObject.Destroy(asset);
        }

        private static Material clearMaterial = null;
        private static bool isNotSupported;
        /// <summary>
        /// Does its work once: when the material exists or the shader proved unsupported, later
        /// calls return immediately. A missing shader throws on every call, since neither flag gets
        /// set.
        /// </summary>
        private static void LoadShader() {
            if (clearMaterial != null || isNotSupported) {
                return;
            }
            Shader shader = Shader.Find("Bravonex/Lib/Asset/Clear");
            if (shader == null) {
                throw new System.Exception("No shader: Bravonex/Lib/Asset/Clear");
            }
            if (shader.isSupported) {
                clearMaterial = new Material(shader);
            } else {
                isNotSupported = true;
            }
        }
        /// <summary>
        /// マージした結果のテクスチャを生成する
        /// </summary>
        /// <param name="methods"></param>
        /// <returns></returns>
        private static Texture2D Create(List<AssetInstance<IMergeMethod>> methods) {
            LoadShader();
            // Without shader support the result is an empty 0x0 texture, and no step's PreProcess,
            // Method or PostProcess runs.
            if (isNotSupported) {
                return new Texture2D(0, 0);
            }
            foreach (var m in methods) {
                m.Asset.PreProcess();
            }

            // Both corners start at zero and each step may widen the rectangle. For example, if
            // the steps end with leftTop (0,0) and rightBottom (256,128), vSize is (256,128) and
            // the buffers are 256x128.
            var rect = new Vector22();
            foreach (var m in methods) {
                rect = m.Asset.UpdateRect(rect);
            }

            Vector2 vSize = rect.rightBottom - rect.leftTop;

            {
                RenderTexture dummy = RenderTexture.GetTemporary((int)vSize.x, (int)vSize.y, 0, RenderTextureFormat.ARGBFloat);
                Graphics.Blit(null, dummy, clearMaterial);
                RenderTexture.ReleaseTemporary(dummy);
            }

            // The working buffer uses half-float channels and is cleared with the clear material
            // before the first step draws into it.
            RenderTexture source = RenderTexture.GetTemporary((int)vSize.x, (int)vSize.y, 0, RenderTextureFormat.ARGBHalf);
            Graphics.Blit(null, source, clearMaterial);

            foreach (var m in methods) {
                // Each step gets the previous result and returns the target for the next. The
                // loop's final value is the one read back and released below.
                source = m.Asset.Method(source, rect.leftTop, rect.rightBottom);
            }


            Texture2D resizedTex = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
            // ReadPixels copies from the active render target, so the final buffer is made active
            // for the copy and the previous one is restored afterwards.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = source;
            resizedTex.ReadPixels(new Rect(0, 0, resizedTex.width, resizedTex.height), 0, 0);
            resizedTex.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(source);
            // PostProcess runs only after the pixels are read and the temporary buffer is
            // released.
            foreach (var m in methods) {
                m.Asset.PostProcess();
            }
            return resizedTex;
        }
    }
}
