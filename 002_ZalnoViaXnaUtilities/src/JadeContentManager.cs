/*
 * Loads XNA content by overriding the stream-opening step: the asset path is built under
 * RootDirectory and opened as a StreamFile, and a missing-file error becomes a
 * ContentLoadException.
 */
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
            // Asset names come without extension; for example, root "Content" and asset "logo"
            // give "Content" + separator + "logo.xnb".
            string path = Path.Combine(RootDirectory, assetName + ".xnb");
            try {
            return new StreamFile(path);
            } catch (FileNotFoundException e) {
                // The FileNotFoundException stays attached as the inner exception for diagnosis.
                throw new ContentLoadException("The content file was not found.", e);
            }
        }
    }
}
