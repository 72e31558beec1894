using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Connector.UI
{
    /// <summary>
    /// The editor of one task, shown in the machine step editor.
    /// </summary>
    public interface IFlowConnectorTaskEditor
    {
        /// <summary>
        /// Loads the task element (null for a new task) and the variables the step can use.
        /// </summary>
        void Bind(XElement commandElementOrNull, IVariableSpace variableSpace);

        bool IsTrigger { get; }

        bool IsEditable { get; set; }

        /// <summary>
        /// The edited task, as the contents of the step's command element.
        /// </summary>
        IEnumerable<XElement> CommandElementContents { get; }

        bool IsReversible { get; }

        Control Control { get; }

        bool IsAcceptable { get; }

        event EventHandler<EventArgs> AcceptableChanged;

        event EventHandler<string> HelpContextChanged;

        FlowConnectorOutputType RootOutputType { get; }

        event EventHandler<EventArgs> RootOutputTypeChanged;
    }
}
