/*
 * Tells Grasshopper about this plugin assembly by overriding GH_AssemblyInfo properties, each of
 * which returns a fixed value.
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;

namespace rmSolve
    {
    public class rmSolveInfo:GH_AssemblyInfo
        {
        public override string Description
            {
            get { return "Provides components for FormFinding"; }
            }
        public override string Name
            {
            get { return "Rm Components"; }
            }

        /// <summary>
        /// The version is a literal string, not read from the assembly's own version attributes.
        /// </summary>
        public override string Version
            {
            get { return "1.0.0.0"; }
            }
        /// <summary>
        /// A new Guid is parsed from the same literal on every call, so the assembly id never
        /// changes between loads.
        /// </summary>
        public override Guid Id
            {
            get { return new Guid("{A7DF54F4-6D62-46A0-AC4D-893597485CF2}"); }
            }

        public override string AuthorName
            {
            get { return "Jane Doe"; }
            }
        public override string AuthorContact
            {
            get { return "http://www.plugin-author.example"; }
            }
        }
    }
