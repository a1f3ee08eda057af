// Stand-in for XNA 4.0: the content pipeline types the effect compiler calls; EffectProcessor compiles
// nothing and hands back the effect source text as the effect code.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    public enum TargetPlatform
    {
        Windows
    }

    public class ContentIdentity
    {
        /// <summary>
        /// The source file name is dropped here; XNA's ContentIdentity keeps it in its
        /// SourceFilename property.
        /// </summary>
        public ContentIdentity(string sourceFilename) { }
    }

    public class ContentItem
    {
        public ContentIdentity Identity { get; set; }
    }

    public sealed class OpaqueDataDictionary : Dictionary<string, object>
    {
    }

    public sealed class ExternalReference<T> : ContentItem
    {
    }

    public abstract class ContentBuildLogger
    {
        public abstract void LogMessage(string message, params object[] messageArgs);
        public abstract void LogImportantMessage(string message, params object[] messageArgs);
        public abstract void LogWarning(string helpLink, ContentIdentity contentIdentity, string message, params object[] messageArgs);
    }

    public abstract class ContentProcessorContext
    {
        public abstract TargetPlatform TargetPlatform { get; }
        public abstract GraphicsProfile TargetProfile { get; }
        public abstract string BuildConfiguration { get; }
        public abstract string IntermediateDirectory { get; }
        public abstract string OutputDirectory { get; }
        public abstract string OutputFilename { get; }
        public abstract OpaqueDataDictionary Parameters { get; }
        public abstract ContentBuildLogger Logger { get; }

        public abstract void AddDependency(string filename);
        public abstract void AddOutputFile(string filename);
        public abstract TOutput Convert<TInput, TOutput>(TInput input, string processorName, OpaqueDataDictionary processorParameters);
        public abstract TOutput BuildAndLoadAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName);
        public abstract ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName, string assetName);
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public class EffectContent : ContentItem
    {
        public string EffectCode { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    public class CompiledEffectContent : ContentItem
    {
        private readonly byte[] code;

        internal CompiledEffectContent(byte[] code) { this.code = code; }

        public byte[] GetEffectCode() { return code; }
    }

    public class EffectProcessor
    {
        /// <summary>
        /// No compile errors are ever raised here, whereas XNA's processor throws when the effect
        /// source fails to compile.
        /// </summary>
        public virtual CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            return new CompiledEffectContent(Encoding.UTF8.GetBytes(input.EffectCode));
        }
    }
}
