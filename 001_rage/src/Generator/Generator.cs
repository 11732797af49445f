/*
 * Reads a GenerateMetadata XML element into a configured generator plus its input and output
 * settings. The GenerateMetadata constructor checks its arguments, then Process reads the name and
 * target attributes, resolves the target to a type through the type parser, has the reflector
 * create the generator and passes it the arguments taken from the same target text. Only when the
 * generator's Init succeeds are the Input and Output children parsed and the generator published.
 * GenerateMetadataInput holds the input kind, an optional file mask and, for object input, a name
 * filter that IsMatch applies to names. GenerateMetadataOutput resolves the output path against
 * the working path, and every class fills its read-only properties during construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections;

using rage;
using rage.Reflection;
using rage.ToolLib;
using rage.ToolLib.CmdLine;
using rage.ToolLib.Extensions;
using rage.ToolLib.Writer;
using rage.ToolLib.Logging;
using rage.Types;

namespace rage.Generator
{
	public class GenerateMetadata
	{
		/// <summary>
		/// Element and attribute names this class reads; each is compared by its exact ToString
		/// text, so their case matters in the XML.
		/// </summary>
		private enum ParseTokens
		{
			Input,
			Output,
			GenerateMetadata,
			name,
			target
		}

		/// <summary>
		/// For a second Input child this yields: "GenerateMetadata" element contains more than one
		/// "Input" child element.
		/// </summary>
		const string FORMAT_DUPLICATE_CHILD = "\"{0}\" element contains more than one \"{1}\" child element";

		/// <summary>
		/// Every collaborator is assigned before Process runs, because Process and ParseChildren
		/// read them; any parse failure therefore surfaces as an exception from the constructor.
		/// typeDefinitionsManager is not checked and is handed to the generator's Init as given.
		/// </summary>
		public GenerateMetadata( ILog log, string workingPath, rage.Reflection.IReflector reflector, audProjectSettings projectSettings, ITypeDefinitionsManager typeDefinitionsManager, XElement element )
		{
			if ( log == null )
				throw new ArgumentNullException( "log" );

			if ( string.IsNullOrEmpty( workingPath ) == true )
				throw new ArgumentNullException( "workingPath" );

			if ( reflector == null )
				throw new ArgumentNullException( "reflector" );

			if ( projectSettings == null )
				throw new ArgumentNullException( "projectSettings" );

			if ( element == null )
				throw new ArgumentNullException( "element" );

			m_log = log;
			m_reflector = reflector;
			m_typeParser = new TypeParser( reflector.getReflectedTypes() );
			m_argsParser = new ArgsParser();

			this.typeDefinitionsManager = typeDefinitionsManager;

			Process( workingPath, projectSettings, element );
		}

		public string Name
		{
			get { return m_name; }
			private set { m_name = value; }
		}

		public IGenerator Generator
		{
			get { return m_generator; }
			private set { m_generator = value; }
		}

		public GenerateMetadataInput Input
		{
			get { return m_input; }
			private set { m_input = value; }
		}

		public GenerateMetadataOutput Output
		{
			get { return m_output; }
			private set { m_output = value; }
		}

		/// <summary>
		/// If the target names no type or the generator cannot be created, an error is logged and
		/// Generator, Input and Output all stay null; if Init returns false, nothing is logged here
		/// and the same null state results.
		/// </summary>
		private void Process( string workingPath, audProjectSettings projectSettings, XElement element )
		{
			if ( element.Name != ParseTokens.GenerateMetadata.ToString() )
				throw new ArgumentException( string.Format( "Expected element of type \"{0}\"", ParseTokens.GenerateMetadata ) );

			XAttribute xName = element.Attribute( ParseTokens.name.ToString() );
			if ( xName == null )
                throw new FormatException( string.Format( "A \"{0}\" element must have a \"{1}\" attribute", ParseTokens.GenerateMetadata, ParseTokens.name ) );

				Name = xName.Value;

			XAttribute xTarget = element.Attribute( ParseTokens.target.ToString() );
			if ( xTarget == null )
                throw new FormatException( string.Format( "A \"{0}\" element must have a \"{1}\" attribute", ParseTokens.GenerateMetadata, ParseTokens.target ) );

			// The target value is parsed twice: here for the generator type and below for its
			// arguments.
			Type generatorType = m_typeParser.GetType( xTarget.Value );
			if ( generatorType != null )
			{
				IGenerator generator = m_reflector.CreateGenerator( generatorType );

				if ( generator != null )
				{
					string[] args = m_argsParser.GetArgs( xTarget.Value );
					if ( generator.Init( m_log, workingPath, projectSettings, this.typeDefinitionsManager, args ) == true )
					{
					// Children are parsed before Generator is assigned, so a duplicate or missing
					// Input throws before a generator becomes visible.
					ParseChildren( workingPath, element.Elements() );
					this.Generator = generator;
				}
				}
				else
				{
					m_log.Error( "Could not instantiate generator: {0}", generatorType.AssemblyQualifiedName );
				}
			}
			else
			{
				m_log.Error( "IGenerator type not specified on \"{0}\" element", ParseTokens.GenerateMetadata );
			}
		}

		/// <summary>
		/// A second copy of either Input or Output throws, and an absent Input throws after the
		/// loop, while Output is optional and may remain null.
		/// </summary>
		private void ParseChildren( string workingPath, IEnumerable<XElement> elements )
		{
            ParseTokens token;

            foreach ( XElement element in elements )
            {
                try
                {
                    token = Enum<ParseTokens>.Parse( element.Name.ToString() );

                    // A child whose name parses to another token of this enum, such as name,
                    // matches no case and is passed over.
                    switch ( token )
                    {
                        case ParseTokens.Input:
                            if ( Input != null )
                                throw new ApplicationException( string.Format( FORMAT_DUPLICATE_CHILD, ParseTokens.GenerateMetadata, token ) );

                            Input = new GenerateMetadataInput( element );
                            break;

                        case ParseTokens.Output:
                            if ( Output != null )
                                throw new ApplicationException( string.Format( FORMAT_DUPLICATE_CHILD, ParseTokens.GenerateMetadata, token ) );

                            Output = new GenerateMetadataOutput( workingPath, element );
                            break;
                    }
                }
                catch ( ArgumentException )
                {
                    // Any ArgumentException raised inside the try, including one from parsing an
                    // unknown element name, is reported as an unrecognised child; FormatException
                    // from the Input or Output constructors and the duplicate ApplicationException
                    // pass through unchanged.
                    throw new ApplicationException( string.Format( "Unrecognised child element: {0}", element.Name ) );
                }
        }

            if ( Input == null )
                throw new ApplicationException( string.Format( "A \"{0}\" element must have a child \"{1}\" element.", ParseTokens.GenerateMetadata, ParseTokens.Input ) );
        }

        private readonly ITypeParser m_typeParser;

        private readonly IArgsParser m_argsParser;

		private readonly ILog m_log;

		private readonly IReflector m_reflector;

		/// <summary>
		/// Passed unchanged to the generator's Init.
		/// </summary>
		private readonly ITypeDefinitionsManager typeDefinitionsManager;

        private string m_name;

        /// <summary>
        /// Stays null unless the generator was created and its Init returned true.
        /// </summary>
        private IGenerator m_generator;

        private GenerateMetadataInput m_input;

        /// <summary>
        /// May stay null, since an Output child is optional.
        /// </summary>
        private GenerateMetadataOutput m_output;
    }

    public class GenerateMetadataInput
    {
		private enum ParseTokens
		{
			Input,
			filemask,
			type,
			metadataType,
			metadataNameFilter,
			metadataNameFilterCondition
		}

		/// <summary>
		/// For a missing metadataType this yields: An "Input" element of type "Objects" must
		/// specify a "metadataType" attribute.
		/// </summary>
		const string FORMAT_MISSING_REQUIRED_ATTRIBUTE = "An \"{0}\" element of type \"{1}\" must specify a \"{2}\" attribute";

		/// <summary>
		/// Outside the Regex condition, only a filter that is exactly this asterisk matches
		/// everything; "DOOR*" is compared literally.
		/// </summary>
		const string WILDCARD = "*";

        public GenerateMetadataInput( XElement element )
        {
            if ( element == null )
                throw new ArgumentNullException( "element" );

            Process( element );
        }

        /// <summary>
        /// Not None once construction succeeds, since Process rejects that value.
        /// </summary>
        public InputType Type
        {
            get { return m_type; }
            private set { m_type = value; }
        }

        public string FileMask
        {
            get { return m_fileMask; }
            private set { m_fileMask = value; }
        }

        /// <summary>
        /// Null unless Type is Objects.
        /// </summary>
        public string MetadataType
        {
            get { return m_metadataType; }
            private set { m_metadataType = value; }
        }

		public string MetadataNameFilter
		{
			get { return m_metadataNameFilter; }
			private set { m_metadataNameFilter = value; }
		}

		public FilterCondition MetadataNameFilterCondition
		{
			get { return m_metadataNameFilterCondition; }
			private set { m_metadataNameFilterCondition = value; }
		}

		/// <summary>
		/// Both the name and the stored filter are uppercased, so every condition compares
		/// case-insensitively; a Regex pattern is kept as written and matched ignoring case. For
		/// example, "door_01" with filter "DOOR" and StartsWith matches.
		/// </summary>
		public bool IsMatch(string value)
		{
			// convert incoming name to uppercase
			value = value.ToUpper();

			// return true if match
			switch (m_metadataNameFilterCondition)
			{
				// m_matchAll is tested inside each case, so a wildcard filter matches any name
				// under every listed condition; the default branch returns false regardless.
				case FilterCondition.Equals:
					return m_matchAll || (value.Equals(m_metadataNameFilter));

				case FilterCondition.StartsWith:
					return m_matchAll || value.StartsWith(m_metadataNameFilter);

				case FilterCondition.Contains:
					return m_matchAll || value.Contains(m_metadataNameFilter);

				case FilterCondition.EndsWith:
					return m_matchAll || value.EndsWith(m_metadataNameFilter);

				case FilterCondition.NotEqual:
					return m_matchAll || (!value.Equals(m_metadataNameFilter));

				case FilterCondition.DoesNotContain:
					return m_matchAll || (!value.Contains(m_metadataNameFilter));

				// The pattern is the filter text as written, so escapes such as \d keep their
				// meaning, and is tested against the uppercased name ignoring case.
				case FilterCondition.Regex:
					return m_matchAll || System.Text.RegularExpressions.Regex.IsMatch(value, m_metadataNameFilter, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

				default:
					return false;
			}
		}

        /// <summary>
        /// Type is required for every input; metadataType and metadataNameFilter are required only
        /// when Type is Objects, and filemask is optional for either kind. For Waves input the
        /// filter stays null and m_matchAll stays false.
        /// </summary>
        private void Process( XElement element )
        {
            if ( element.Name != ParseTokens.Input.ToString() )
                throw new ArgumentException( string.Format( "Expected element of type \"{0}\".", ParseTokens.Input ) );

            XAttribute type = element.Attribute( ParseTokens.type.ToString() );
            if ( type == null )
                throw new FormatException( string.Format( "An \"{0}\" element must have a \"{1}\" attribute.", ParseTokens.Input, ParseTokens.type ) );

            // An unrecognised type value falls back to None, which the next check rejects.
            Type = Enum<InputType>.TryParse( type.Value, true, InputType.None );
            if ( Type == InputType.None )
                throw new FormatException( string.Format( "Unrecognised \"{0}\" value ({1}) on \"{2}\" element. Expected either \"{3}\" or \"{4}\".", ParseTokens.type, type.Value, ParseTokens.Input, InputType.Objects, InputType.Waves ) );

            if ( Type == InputType.Objects )
            {
                XAttribute metadataType = element.Attribute( ParseTokens.metadataType.ToString() );
                if ( metadataType == null )
                    throw new FormatException( string.Format( FORMAT_MISSING_REQUIRED_ATTRIBUTE, ParseTokens.Input, InputType.Objects, ParseTokens.metadataType ) );

					MetadataType = metadataType.Value;

				XAttribute metadataNameFilter = element.Attribute(ParseTokens.metadataNameFilter.ToString());
				if (metadataNameFilter == null)
					throw new FormatException(string.Format(FORMAT_MISSING_REQUIRED_ATTRIBUTE, ParseTokens.Input, InputType.Objects, ParseTokens.metadataNameFilter));

				// The filter is uppercased here, once, so that IsMatch only needs to uppercase the
				// incoming name; a Regex pattern is set back to its text below.
				MetadataNameFilter = metadataNameFilter.Value.ToUpper();
				if (MetadataNameFilter == WILDCARD)
				{
					m_matchAll = true;
				}

				XAttribute metadataNameFilterCondition = element.Attribute(ParseTokens.metadataNameFilterCondition.ToString());
				// A missing or unrecognised condition falls back to Equals, so filter "door_01"
				// with no condition matches only names that uppercase to exactly DOOR_01.
				MetadataNameFilterCondition = metadataNameFilterCondition == null ? FilterCondition.Equals : Enum<FilterCondition>.TryParse(metadataNameFilterCondition.Value, true, FilterCondition.Equals);
				// m_matchAll has already been decided from the uppercased value, and "*" reads the
				// same either way, so resetting the text here does not change it.
				if (MetadataNameFilterCondition == FilterCondition.Regex)
					MetadataNameFilter = metadataNameFilter.Value;
			}

            // When the attribute is absent FileMask stays null.
            XAttribute fileMask = element.Attribute( ParseTokens.filemask.ToString() );
            if ( null != fileMask )
            {
                FileMask = fileMask.Value;
            }
        }

        private InputType m_type;

        private string m_fileMask;

		private string m_metadataType;

		private string m_metadataNameFilter;

		/// <summary>
		/// True only when the uppercased filter was exactly "*"; set once in Process and read by
		/// every IsMatch call.
		/// </summary>
		private bool m_matchAll;

		private FilterCondition m_metadataNameFilterCondition;
	}

    /// <summary>
    /// Reads an Output element. Its path is required and is taken relative to the working path.
    /// </summary>
    public class GenerateMetadataOutput
    {
		private enum ParseTokens
		{
			Output,
			path
		}

        /// <summary>
        /// workingPath is not checked here; Path.Combine throws if it is null.
        /// </summary>
        public GenerateMetadataOutput( string workingPath, XElement element )
        {
            if ( element == null )
                throw new ArgumentNullException( "element" );

            Process( workingPath, element );
        }

        public string Path
        {
            get { return m_path; }
            private set { m_path = value; }
        }

        private void Process( string workingPath, XElement element )
        {
            if ( element.Name != ParseTokens.Output.ToString() )
                throw new ArgumentException( string.Format( "Expected element of type \"{0}\".", ParseTokens.Output ) );

            XAttribute path = element.Attribute( ParseTokens.path.ToString() );
            if ( path == null )
                throw new FormatException( string.Format( "An \"{0}\" element must have a \"{1}\" attribute.", ParseTokens.Output, ParseTokens.path ) );

            // Path.Combine returns the attribute value unchanged when it is rooted, so an absolute
            // output path ignores workingPath, while a relative value such as out.xml is placed
            // inside the working path.
            Path = System.IO.Path.Combine( workingPath, path.Value );
        }

        private string m_path;
    }
}
