using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using rage.Types;
using rage.ToolLib.Logging;
using rage.ToolLib;

namespace rage.Transform
{
    /// <summary>
    /// converts elements using the TypeDefinition dictionary
    /// </summary>
    public class TransformAndValidatorProcessor : ITransformAndValidatorProcessor
    {
        private const string FORMAT_COULD_NOT_FIND_TYPE_DEFINITION = "Could not find TypeDefinition for :{0}. This object will not be transformed or validated.";
        private const string FORMAT_TRANSFORMER_FAILED = @"Transformer for TypeDefinition: ""{0}"" failed!";
        private const string WARNING = "Warning: ",
                             ERROR = "Error: ";
        private const string FORMAT_VALIDATOR_NO_RESULT = "Validator: {0} did not return a ValidationResult object.";
        private const string FORMAT_VALIDATION_WARNINGS = "Validation produced the following warnings:\n{0}";
        private const string FORMAT_VALIDATION_ERRORS = "Validation failed with the following errors:\n{0}";
        private const string FORMAT_TRANSFORMING_AND_VALIDATING = "Transforming and Validating: {0}.";
        private const string NAME = @"name";

        private readonly ILog m_log;
        private readonly Func<String, ITypeDefinition> m_typeDefinitionFinderFunc;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TransformAndValidatorProcessor"/> class.
        /// </summary>
        ///
        /// <param name="log">   Log. </param>
        /// <param name="typeDefinitionFinderFunc"> Finds the TypeDefinition for an element name. </param>
        public TransformAndValidatorProcessor(ILog log, Func<string, ITypeDefinition> typeDefinitionFinderFunc)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
			if (typeDefinitionFinderFunc == null)
			{
				throw new ArgumentNullException("typeDefinitionFinderFunc");
			}

            m_log = log;
            m_typeDefinitionFinderFunc = typeDefinitionFinderFunc; 
        }
        
        /// <summary>
        /// Loop through all the second level table elements and convert the elements according to the TypeDefinition
        /// </summary>
        public bool Process(XDocument doc, bool shouldTransform)
        {
            // An empty document, or one with no root, counts as success with nothing to do.
            if(doc.Root == null || doc.Root.Elements().Count() <= 0)
            {
                return true;
            }

            List<XElement> elementsToRemove = new List<XElement>();

            // Snapshot the children first, because TransformAndValidate appends results to the
            // same root while we iterate.
            var nodes = doc.Root.Elements().ToList();
            foreach (var child in nodes)
            {
                // push context
                m_log.PushContext(ContextType.Element, child.Attribute(NAME).Value);

                m_log.Information(FORMAT_TRANSFORMING_AND_VALIDATING, child.Name);
                    
                // The first failure stops the whole document and skips the removal pass, leaving
                // it partly processed.
                if (!TransformAndValidate(doc, child, shouldTransform))
                {
                    m_log.PopContext();
                    return false;
                }

                // The original is queued for removal even when its result was re-added, so only
                // transformed output remains at the end. On an early failure nothing is removed.
                elementsToRemove.Add(child);

                m_log.PopContext();
            }

            // remove elements
            foreach (XElement element in elementsToRemove)
            {
                element.Remove();                
            }

            return true;
        }

        private bool TransformAndValidate(XDocument doc, XElement element, bool shouldTransform)
        {
            ITypeDefinition typeDef = null, prevTypeDef = null;
            // Result starts as the element itself, so an untransformed element is re-added
            // unchanged.
            var transformedElementResult = new TransformResult() { Result = element };
            
            // Each pass looks up the type definition for the current element name; the loop ends
            // once a transform yields an element whose name maps back to the same definition.
            do
            {
                // get type def
                prevTypeDef = typeDef;

                typeDef = m_typeDefinitionFinderFunc(transformedElementResult.Result.Name.ToString());

                // if we didn't find a type def 
                if (typeDef == null)
                {
                    m_log.Warning(FORMAT_COULD_NOT_FIND_TYPE_DEFINITION, transformedElementResult.Result.Name.ToString());                    
                    
                    // Without a definition the original element is kept and re-added as is.
                    transformedElementResult.Result = element;
                    break;
                }

                // validate data
                if (!RunValidators(transformedElementResult, typeDef))
                {
                    return false;
                }

                // if the types are the same, there is no more transformation to do
                // or transformation is disabled
                if (typeDef == prevTypeDef || !shouldTransform)
                {
                    break;
                }

                var transformerTypeDefinitions = GetTransformerTypeDefinitions(typeDef);

                foreach (ITypeDefinition transformerTypeDef in transformerTypeDefinitions)
                {
                    // Each transformer receives the previous transformer's output, base type
                    // first.
                    transformedElementResult = transformerTypeDef.Transformer.Transform(m_log, transformedElementResult.Result);
                    
                    // failed transform
                    if (transformedElementResult == null)
                    {
                        m_log.Error(FORMAT_TRANSFORMER_FAILED, typeDef.Name);
                        return false;
                    }

                    // didn't fail, but the result is null (element was removed)
                    if (transformedElementResult.Result == null)
                    {
                        // success!
                        return true;
                    }

                    // validate data after each transform
                    if (!RunValidators(transformedElementResult, transformerTypeDef))
                    {
                        return false;
                    }
                }
            }
            while (typeDef != prevTypeDef);

            // Appended at the end of the root, so output order follows processing order, not the
            // original position.
            doc.Root.Add(transformedElementResult.Result);

            return true;
        }

        private static IEnumerable<ITypeDefinition> GetTransformerTypeDefinitions(ITypeDefinition typeDefinition)
        {
            // AddFirst while walking up the chain puts the root ancestor first. For chain C
            // inherits B inherits A, with B having no transformer, the order is A, C.
            var typeDefinitions = new LinkedList<ITypeDefinition>();

            while (typeDefinition != null)
            {
                // the typedefinition can have a null transformer
                if (typeDefinition.Transformer != null)
                {
                    typeDefinitions.AddFirst(typeDefinition);
                }

                typeDefinition = typeDefinition.InheritsFrom;
            }

            return typeDefinitions;
        }

        private bool RunValidators(TransformResult transformedElement, ITypeDefinition typeDef)
        {
            //keep going down the inherit from chain until InheritsFrom is null
            while (typeDef != null)
            {
                if (typeDef.Validator != null)
                {
                    var result = typeDef.Validator.Validate(transformedElement.Result);

                    if (result == null) //You need to return a ValidationResult object.
                    {
                        // A null result counts as an error so a validator cannot pass silently.
                        m_log.Error(FORMAT_VALIDATOR_NO_RESULT, typeDef.Validator.GetType().AssemblyQualifiedName);

                        return false;
                    }

                    if (result.HasWarnings)
                    {
                        m_log.Warning(FORMAT_VALIDATION_WARNINGS, GetValidationWarnings(result));
                    }

                    if (result.HasErrors)
                    {
                        m_log.Error(FORMAT_VALIDATION_ERRORS, GetValidationErrors(result));
                        
                        return false;
                    }
                }

                typeDef = typeDef.InheritsFrom;
            }
            return true;
        }

        /// <param name="validationResult"> The validation results struct.</param>
        ///
        /// <returns> Returns any warnings found during validation as a string. </returns>
        private static string GetValidationWarnings(ValidationResult validationResult)
        {
            // One line per warning with a prefix. An empty list gives an empty string.
            StringBuilder warningSB = new StringBuilder();

			foreach (string warning in validationResult.Warnings)
			{
				warningSB.Append(WARNING);
				warningSB.Append(warning);
				warningSB.Append(Environment.NewLine);
			}

			return warningSB.ToString();
		}

        /// <param name="validationResult"> The validation results struct.</param>
        ///
        /// <returns>
        /// Returns any errors found during validation as a string.
        /// </returns>
        private static string GetValidationErrors(ValidationResult validationResult)
		{
			// One line per error with a prefix, the same layout as the warnings.
			StringBuilder errorSB = new StringBuilder();

			foreach (string error in validationResult.Errors)
			{
                errorSB.Append(ERROR);
                errorSB.Append(error);
                errorSB.Append(Environment.NewLine);
			}

			return errorSB.ToString();
		}
    }
}
