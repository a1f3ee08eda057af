/*
 * Compiles effect source text to effect bytecode at run time by driving the XNA content pipeline's
 * EffectProcessor directly. Compile reads the whole stream into an EffectContent and runs the
 * processor with a minimal processor context. It returns the compiled code bytes. The nested
 * context fixes the build to Windows with the Reach profile, and its logger discards every
 * message.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Browser.Views.Xna
{
	static class EffectCompiler
	{
		public static byte[] Compile(Stream source)
		{
			var compiler = new EffectProcessor();
			var content = new EffectContent();
			// Every source compiled here is reported under this name, whatever the stream
			// contains.
			content.Identity = new ContentIdentity("GenericEffect.fx");
			// Disposing the StreamReader also closes the caller's stream.
			using (var reader = new StreamReader(source))
			{
				content.EffectCode = reader.ReadToEnd();
			}

			var context = new MyProcessorContext();
			// Pipeline messages produced during processing go to MyLogger and are dropped.
			var compiled = compiler.Process(content, context);
			return compiled.GetEffectCode();
		}

		#region Content Processors

		/// <summary>
		/// Overrides every logging method with an empty body, so messages and warnings are silently
		/// ignored.
		/// </summary>
		private class MyLogger : ContentBuildLogger
		{
			public override void LogMessage(string message, params object[] messageArgs)
			{
			}

			public override void LogImportantMessage(string message, params object[] messageArgs)
			{
			}

			public override void LogWarning(string helpLink, ContentIdentity contentIdentity, string message, params object[] messageArgs)
			{
			}
		}

		/// <summary>
		/// Supplies only what EffectProcessor needs: platform, profile, parameters and logger.
		/// Directories and file names are empty, and dependency and output-file notifications are
		/// ignored.
		/// </summary>
		private class MyProcessorContext : ContentProcessorContext
		{
			private readonly OpaqueDataDictionary parameters = new OpaqueDataDictionary();
			private readonly ContentBuildLogger logger = new MyLogger();

			public override TargetPlatform TargetPlatform
			{
				get { return TargetPlatform.Windows; }
			}

			public override GraphicsProfile TargetProfile
			{
				// Reach limits the effect to features of the Reach graphics profile.
				get { return GraphicsProfile.Reach; }
			}

			public override string BuildConfiguration
			{
				get { return string.Empty; }
			}

			public override string IntermediateDirectory
			{
				get { return string.Empty; }
			}

			public override string OutputDirectory
			{
				get { return string.Empty; }
			}

			public override string OutputFilename
			{
				get { return string.Empty; }
			}

			public override OpaqueDataDictionary Parameters
			{
				get { return parameters; }
			}

			public override ContentBuildLogger Logger
			{
				get { return logger; }
			}

			public override void AddDependency(string filename)
			{
			}

			public override void AddOutputFile(string filename)
			{
			}

			/// <summary>
			/// Nested asset conversion and building throw NotSupportedException, so only effects
			/// needing no nested processing can be compiled.
			/// </summary>
			public override TOutput Convert<TInput, TOutput>(TInput input, string processorName, OpaqueDataDictionary processorParameters)
			{
				throw new NotSupportedException();
			}

			public override TOutput BuildAndLoadAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName)
			{
				throw new NotSupportedException();
			}

			public override ExternalReference<TOutput> BuildAsset<TInput, TOutput>(ExternalReference<TInput> sourceAsset, string processorName, OpaqueDataDictionary processorParameters, string importerName, string assetName)
			{
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
