/*
 * Drives the rage metadata library from the command line in three steps. First it prints what
 * GenerateMetadata built from each entry of the project file. Then it transforms and validates the
 * objects file, using two object types defined here. Last, it hashes each object's name and tags
 * into a hash table and a tag table and writes both to the output file. Step 3 reads the same
 * XDocument object that was handed to Process. The exit code is 0 when the file is written, 1 when
 * validation fails and 2 for wrong arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using rage;
using rage.Compiler;
using rage.Generator;
using rage.Reflection;
using rage.ToolLib;
using rage.ToolLib.Logging;
using rage.ToolLib.Writer;
using rage.Transform;
using rage.Types;

namespace RageExample
{
    /// <summary>
    /// The example's one generator: it writes out the arguments of its target.
    /// </summary>
    public class ExampleGenerator : IGenerator
    {
        public bool Init(ILog log, string workingPath, audProjectSettings projectSettings, ITypeDefinitionsManager typeDefinitionsManager, params string[] args)
        {
            // Always returns true, so this generator never reports a failed Init; joining with " |
            // " keeps an argument that contains spaces visible as one piece.
            Console.WriteLine("  generator args: " + string.Join(" | ", args));
            return true;
        }
    }

    class Reflector : IReflector
    {
        public List<Type> getReflectedTypes()
        {
            return new List<Type> { typeof(ExampleGenerator) };
        }

        public IGenerator CreateGenerator(Type generatorType)
        {
            // The type needs a public parameterless constructor; the as cast gives null instead of
            // throwing when the type does not implement IGenerator.
            return Activator.CreateInstance(generatorType) as IGenerator;
        }
    }

    /// <summary>
    /// An object type with no transformer whose validator rejects an empty name.
    /// </summary>
    class ObjectDefinition : ITypeDefinition, IValidator
    {
        public ObjectDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        /// <summary>
        /// No transformer and no parent type; the object serves as its own validator.
        /// </summary>
        public ITransformer Transformer { get { return null; } }
        public IValidator Validator { get { return this; } }
        public ITypeDefinition InheritsFrom { get { return null; } }

        public ValidationResult Validate(XElement element)
        {
            var result = new ValidationResult();
            // A missing name attribute casts to null, so it fails the same way as an empty one;
            // e.g. <Sound/> gives the error "Sound has an empty name". Warnings are never added.
            if (string.IsNullOrEmpty((string)element.Attribute("name")))
            {
                result.Errors.Add(element.Name + " has an empty name");
            }
            return result;
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: RageExample <projectSettings file> <project.xml> <objects.xml> <output file>");
                return 2;
            }
            var log = new ConsoleLog();
            var projectSettings = new audProjectSettings(args[0]);
            // GenerateMetadata receives the project file's folder as its working path, and a
            // relative Output path is joined to it.
            string workingPath = Path.GetDirectoryName(Path.GetFullPath(args[1]));
            XDocument objects = XDocument.Load(args[2]);
            // One entry per top-level object element; an element without a name attribute gives a
            // null entry.
            List<string> names = objects.Root.Elements().Select(element => (string)element.Attribute("name")).ToList();

            // 1. Generator settings
            foreach (XElement element in XDocument.Load(args[1]).Root.Elements("GenerateMetadata"))
            {
                // Value throws NullReferenceException when an entry has no name attribute.
                Console.WriteLine("GenerateMetadata " + element.Attribute("name").Value);
                // A new Reflector serves each entry, and null goes in as the type definitions
                // manager, which ExampleGenerator.Init ignores.
                var metadata = new GenerateMetadata(log, workingPath, new Reflector(), projectSettings, null, element);
                // A null Generator means the target's Init failed, and Input is then null too, so
                // the entry is skipped before Input is read.
                if (metadata.Generator == null)
                {
                    continue;
                }
                GenerateMetadataInput input = metadata.Input;
                Console.WriteLine("  generator: " + metadata.Generator.GetType().FullName);
                Console.WriteLine("  input: {0}, filemask {1}, filter {2} {3}", input.Type, input.FileMask ?? "none", input.MetadataNameFilterCondition, input.MetadataNameFilter ?? "none");
                Console.WriteLine("  output: " + (metadata.Output == null ? "none" : metadata.Output.Path));
                if (input.Type == InputType.Objects)
                {
                    Console.WriteLine("  matching objects: " + string.Join(", ", names.Where(input.IsMatch)));
                }
            }

            // 2. Transform and validate the objects
            Dictionary<string, ITypeDefinition> definitions = new[] { "Sound", "Category" }.ToDictionary(name => name, name => (ITypeDefinition)new ObjectDefinition(name));
            // Only Sound and Category elements get a definition; the lookup returns null for any
            // other element name instead of throwing KeyNotFoundException.
            var processor = new TransformAndValidatorProcessor(log, name => definitions.ContainsKey(name) ? definitions[name] : null);
            // true asks for transforming as well as validating; a failure ends the program with
            // code 1 before the output file is created.
            if (!processor.Process(objects, true))
            {
                Console.WriteLine("Transform and validation failed");
                return 1;
            }
            Console.WriteLine(objects);

            // 3. Names in a hash table, sorted tag hashes in a tag table
            var hashTable = new HashTable();
            var tagTable = new TagTable();
            foreach (XElement element in objects.Root.Elements())
            {
                // Value throws when an object lacks a name attribute.
                string name = element.Attribute("name").Value;
                hashTable.Add(Hash(name), name, log);
                // tags="Loud, door,," splits into "Loud" and " door" with the empty pieces
                // dropped, then each is trimmed and hashed; a missing attribute gives an empty
                // list.
                List<uint> tags = ((string)element.Attribute("tags") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(tag => Hash(tag.Trim())).ToList();
                // Sorted by hash value, not by tag text, so the same tags in any order give the
                // same list.
                tags.Sort();
                Console.WriteLine("{0}: hash {1:X8}, tag list {2}", name, Hash(name), tagTable.Add(tags));
            }
            using (FileStream output = File.Create(args[3]))
            {
                // Byte order comes from the project settings, so a big-endian project writes every
                // number with its bytes reversed.
                var writer = new StreamDataWriter(output, projectSettings.IsBigEndian(), Encoding.ASCII);
                // The hash table is written before the tag table; a reader must take them in that
                // order.
                hashTable.Serialize(writer, 1);
                tagTable.Serialize(writer);
                Console.WriteLine("Wrote {0} bytes to {1}", output.Length, args[3]);
            }
            return 0;
        }

        /// <summary>
        /// FNV-1a of the lower-cased string.
        /// </summary>
        static uint Hash(string value)
        {
            // Lower-casing first makes "Door" and "door" hash alike; the multiply wraps within 32
            // bits.
            uint hash = 2166136261;
            foreach (char c in value.ToLowerInvariant())
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash;
        }
    }
}
