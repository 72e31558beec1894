/*
 * Serializable pair of settable text values, a source path and a public name, with no checks on
 * either.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.VisualEditor;
using System;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.WorkflowConfiguration
{
    [Serializable]
    public class PublicVariableDefinition
    {
        public String SourcePath { get; set; }
        public String Name { get; set; }
    }
}
