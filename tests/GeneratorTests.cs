/*
 * Tests how GenerateMetadata reads its element and how GenerateMetadataInput filters names. The
 * test class serves as its own reflector and type definitions manager and offers only
 * FakeGenerator. FakeGenerator's Init stores every argument it gets, so one assertion can compare
 * them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using rage.Generator;
using rage.Reflection;
using rage.ToolLib;
using rage.ToolLib.Logging;
using rage.Types;
using Xunit;

namespace Tests
{
    public class FakeGenerator : IGenerator
    {
        public object[] Received;

        public bool Init(ILog log, string workingPath, audProjectSettings projectSettings, ITypeDefinitionsManager typeDefinitionsManager, params string[] args)
        {
            Received = new object[] { log, workingPath, projectSettings, typeDefinitionsManager, args };
            // Returns false exactly when -fail is among the arguments, which drives the
            // failed-init case.
            return Array.IndexOf(args, "-fail") < 0;
        }
    }

    public class GeneratorTests : IReflector, ITypeDefinitionsManager
    {
        readonly RecordingLog m_log = new RecordingLog();
        readonly audProjectSettings m_settings = new audProjectSettings(Bytes.Settings);
        /// <summary>
        /// A target made of a Type= part and two options; the tests expect the quotes removed and
        /// "y z" kept as one argument.
        /// </summary>
        const string Target = "target='Type=\"Tests.FakeGenerator, Tests\" -x \"y z\"'";
        /// <summary>
        /// The type is written in lower case here and as Objects elsewhere; both forms are
        /// accepted.
        /// </summary>
        const string Input = "<Input type='objects' metadataType='Sound' metadataNameFilter='*' filemask='*.xml'/>";

        public List<Type> getReflectedTypes() { return new List<Type> { typeof(FakeGenerator) }; }
        public IGenerator CreateGenerator(Type generatorType) { return (IGenerator)Activator.CreateInstance(generatorType); }

        GenerateMetadata Create(string xml)
        {
            return new GenerateMetadata(m_log, "/work", this, m_settings, this, XElement.Parse(xml));
        }

        [Fact]
        public void CreatesAndInitsTheTargetGenerator()
        {
            GenerateMetadata metadata = Create("<GenerateMetadata name='Sounds' " + Target + ">" + Input + "<Output path='out.dat'/></GenerateMetadata>");
            var generator = Assert.IsType<FakeGenerator>(metadata.Generator);
            // The working path arrives unchanged and the test instance arrives as the type
            // definitions manager; "Type=Tests.FakeGenerator, Tests" keeps its inner space as one
            // argument.
            Assert.Equal(new object[] { m_log, "/work", m_settings, this, new[] { "Type=Tests.FakeGenerator, Tests", "-x", "y z" } }, generator.Received);
            Assert.Equal("Sounds", metadata.Name);
            Assert.Equal(InputType.Objects, metadata.Input.Type);
            Assert.Equal("*.xml", metadata.Input.FileMask);
            // A relative Output path is joined to the working path.
            Assert.Equal(Path.Combine("/work", "out.dat"), metadata.Output.Path);
        }

        [Theory]
        [InlineData("<GenerateMetadata " + Target + ">" + Input + "</GenerateMetadata>")]
        [InlineData("<GenerateMetadata name='a'>" + Input + "</GenerateMetadata>")]
        public void MissingNameOrTargetThrows(string xml)
        {
            // The first case lacks a name and the second lacks a target.
            Assert.Throws<FormatException>(() => Create(xml));
        }

        [Theory]
        [InlineData("<GenerateMetadata name='a' " + Target + ">" + Input + Input + "</GenerateMetadata>")]
        [InlineData("<GenerateMetadata name='a' " + Target + "><Output path='o'/></GenerateMetadata>")]
        public void ExactlyOneInputIsRequired(string xml)
        {
            // Two Input elements or none throw ApplicationException, not FormatException.
            Assert.Throws<ApplicationException>(() => Create(xml));
        }

        [Fact]
        public void FailedInitLeavesNoGenerator()
        {
            GenerateMetadata metadata = Create("<GenerateMetadata name='a' target='Type=\"Tests.FakeGenerator, Tests\" -fail'>" + Input + "</GenerateMetadata>");
            Assert.Null(metadata.Generator);
            // Input is left null as well, so callers must check Generator before reading Input.
            Assert.Null(metadata.Input);
        }

        /// <summary>
        /// Matching ignores case for every condition, Regex included, so ^D.*1$ matches door_01. An
        /// unknown condition matches nothing, and DoesNotContain takes * literally.
        /// </summary>
        [Theory]
        [InlineData("Equals", "door_01", "DOOR_01", true)]
        [InlineData("Equals", "door_01", "door", false)]
        [InlineData("StartsWith", "door_01", "DO", true)]
        [InlineData("Contains", "door_01", "or_", true)]
        [InlineData("EndsWith", "door_01", "_02", false)]
        [InlineData("NotEqual", "door_01", "door_01", false)]
        [InlineData("DoesNotContain", "door_01", "x", true)]
        [InlineData("Regex", "door_01", "^D.*1$", true)]
        [InlineData("Regex", "door_01", "^door_\\d+$", true)]
        [InlineData("unknown", "door_01", "door", false)]
        [InlineData("DoesNotContain", "door_01", "*", true)]
        public void InputFiltersNames(string condition, string name, string filter, bool expected)
        {
            var input = new GenerateMetadataInput(XElement.Parse("<Input type='Objects' metadataType='Sound' metadataNameFilter='" + filter + "' metadataNameFilterCondition='" + condition + "'/>"));
            Assert.Equal(expected, input.IsMatch(name));
        }

        [Theory]
        [InlineData("<Input type='Objects' metadataNameFilter='*'/>")]
        [InlineData("<Input type='Objects' metadataType='Sound'/>")]
        [InlineData("<Input type='Banks'/>")]
        [InlineData("<Input/>")]
        public void InvalidInputThrows(string xml)
        {
            // An object input needs both metadataType and metadataNameFilter; a type of Banks and
            // a missing type are both rejected.
            Assert.Throws<FormatException>(() => new GenerateMetadataInput(XElement.Parse(xml)));
        }

        [Fact]
        public void OutputWithoutPathThrows()
        {
            Assert.Throws<FormatException>(() => new GenerateMetadataOutput("/work", XElement.Parse("<Output/>")));
        }
    }
}
