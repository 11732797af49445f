/*
 * Drives TransformAndValidatorProcessor over a two-object document. The object types are resolved
 * through a stub that is a type definition, transformer, validator and loader at once. The stub
 * exposes a transformer or validator only while the matching delegate is set, so each test enables
 * a stage by assigning a function. Sound resolves to a definition inheriting from Base, Other
 * resolves to nothing, and Process reports whether the run succeeded. The last tests cover
 * TypeParser choosing among reflected types and TypeDefData passing through a loader's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Xml.Linq;
using rage;
using rage.ToolLib.Logging;
using rage.Transform;
using rage.Types;
using Xunit;

namespace Tests
{
    public class TransformTests
    {
        class TypeDefinition : ITypeDefinition, ITransformer, IValidator, ITypeDefinitionsLoader
        {
            public string Name { get; set; }
            /// <summary>
            /// Returning null when no delegate is set is how the processor sees that this
            /// definition has no transformer. Validator below works the same way.
            /// </summary>
            public ITransformer Transformer { get { return TransformFunc == null ? null : this; } }
            public IValidator Validator { get { return ValidateFunc == null ? null : this; } }
            public ITypeDefinition InheritsFrom { get; set; }
            public Func<XElement, TransformResult> TransformFunc;
            public Func<XElement, ValidationResult> ValidateFunc;

            public TransformResult Transform(ILog log, XElement element) { return TransformFunc(element); }
            public ValidationResult Validate(XElement element) { return ValidateFunc(element); }

            public string ClassPrefix { get { return "aud"; } }
            public string ClassIncludePath { get { return "include/"; } }
            /// <summary>
            /// Builds a fresh one-entry dictionary on every call, keyed by this definition's Name.
            /// </summary>
            public IDictionary<string, ITypeDefinition> TypeDefinitions { get { return new Dictionary<string, ITypeDefinition> { { Name, this } }; } }
        }

        static Func<XElement, TransformResult> Append(string mark)
        {
            // The new element keeps the element name and a single name attribute with mark
            // appended; any other attributes and children are dropped. The suffixes record which
            // transformers ran and in what order.
            return element => new TransformResult { Result = new XElement(element.Name, new XAttribute("name", element.Attribute("name").Value + mark)) };
        }

        readonly RecordingLog m_log = new RecordingLog();
        readonly TypeDefinition m_base = new TypeDefinition { Name = "Base", TransformFunc = Append("B") };
        readonly TypeDefinition m_derived = new TypeDefinition { Name = "Sound", TransformFunc = Append("D") };
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from this document and
        /// these definitions.
        /// </summary>
        readonly XDocument m_doc = XDocument.Parse("<Objects><Sound name='s'/><Other name='o'/></Objects>");

        public TransformTests()
        {
            m_derived.InheritsFrom = m_base;
        }

        bool Process()
        {
            // The resolver knows only Sound. Every other element name gets null.
            return new TransformAndValidatorProcessor(m_log, name => name == "Sound" ? m_derived : null).Process(m_doc, true);
        }

        [Fact]
        public void TransformersRunBaseFirstAndReplaceTheInput()
        {
            Assert.True(Process());
            // Traced: "s" becomes "sB" from Base, then "sBD" from Sound. The base transformer runs
            // first, and each result replaces the element the next transformer receives.
            Assert.Equal("<Objects><Sound name=\"sBD\" /><Other name=\"o\" /></Objects>", m_doc.Root.ToString(SaveOptions.DisableFormatting));
            Assert.Contains("Warning: Could not find TypeDefinition for :Other. This object will not be transformed or validated.", m_log.Lines);
        }

        [Fact]
        public void ValidatorErrorStops()
        {
            // Only Base has a validator, yet it runs for Sound, so inherited validators apply.
            m_base.ValidateFunc = element => { var result = new ValidationResult(); result.Errors.Add("bad " + element.Attribute("name").Value); return result; };
            Assert.False(Process());
            // The message names "s" and not "sBD", so this validator saw the element before any
            // transformer had changed it.
            Assert.Contains("Error: Validation failed with the following errors:\nError: bad s" + Environment.NewLine, m_log.Lines);
        }

        [Fact]
        public void ValidatorWithoutResultFails()
        {
            m_derived.ValidateFunc = element => null;
            // A validator that returns no result counts as a failure.
            Assert.False(Process());
        }

        [Fact]
        public void TransformerWithNullResultRemovesTheElement()
        {
            // A TransformResult with no Result removes the element from the document.
            m_derived.TransformFunc = element => new TransformResult();
            Assert.True(Process());
            Assert.Equal("<Objects><Other name=\"o\" /></Objects>", m_doc.Root.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void TypeParserPrefersAnExactReflectedMatch()
        {
            // A type built in a run-only dynamic assembly can be found only through the list the
            // parser is given.
            ModuleBuilder module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Dynamic"), AssemblyBuilderAccess.Run).DefineDynamicModule("Dynamic");
            Type dynamicType = module.DefineType("Dynamic.Generator", TypeAttributes.Public).CreateType();
            var parser = new TypeParser(new List<Type> { dynamicType });

            // The quoted Type value matches the listed type exactly, and the trailing " -a" does
            // not prevent the match.
            Assert.Same(dynamicType, parser.GetType("Type=\"" + dynamicType.AssemblyQualifiedName + "\" -a"));
            // A lower-case full name still resolves to StringBuilder, which is not in the parser's
            // list.
            Assert.Same(typeof(StringBuilder), parser.GetType("Type=\"system.text.stringbuilder\""));
            // A bare short name without Type= gives null, even though a listed type is named
            // Generator.
            Assert.Null(parser.GetType("Generator -a"));
        }

        [Fact]
        public void TypeDefDataExposesTheLoader()
        {
            var data = new TypeDefData(m_base);
            // Single() yields m_base because the stub's dictionary holds only itself.
            Assert.Equal(new object[] { "aud", "include/", m_base }, new object[] { data.ClassPrefix, data.ClassIncludePath, data.TypeDefinitions.Single() });
        }
    }
}
