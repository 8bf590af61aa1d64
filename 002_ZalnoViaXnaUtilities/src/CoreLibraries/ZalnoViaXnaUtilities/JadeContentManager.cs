using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace ZalnoVia.XnaUtilities
{
    public class JadeContentManager : Microsoft.Xna.Framework.Content.ContentManager
    {
        public JadeContentManager(IServiceProvider provider)
            : base(provider)
        { }

        public JadeContentManager(IServiceProvider provider, string rootDirectory)
            : base(provider, rootDirectory)
        { }

        protected override System.IO.Stream OpenStream(string assetName)
        {
            string path = assetName + ".xnb";
            return new StreamFile(path);
        }
    }
}
