// Stand-in for the engine's AssetBundleRequest: an asset loaded on the next frame, or at once when read early.
using System;

namespace UnityEngine
{
    public sealed class AssetBundleRequest : AsyncOperation
    {
        readonly Func<Object> load;
        Object m_asset;

        internal AssetBundleRequest(Func<Object> load)
        {
            this.load = load;
            EngineLoop.tickers.Add(() => { Complete(); return false; });
        }

        void Complete()
        {
            if (isDone) return;
            m_asset = load();
            Finish();
        }

        public Object asset { get { Complete(); return m_asset; } }
    }
}
