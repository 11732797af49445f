/*
 * Collects validation messages; both lists start empty, and HasWarnings or HasErrors turns true
 * once its list has an entry.
 */
using System.Collections.Generic;

namespace rage.Transform
{
    public class ValidationResult
    {
        public List<string> Warnings { get; } = new List<string>();

        public List<string> Errors { get; } = new List<string>();

        public bool HasWarnings
        {
            get { return Warnings.Count > 0; }
        }

        public bool HasErrors
        {
            get { return Errors.Count > 0; }
        }
    }
}
