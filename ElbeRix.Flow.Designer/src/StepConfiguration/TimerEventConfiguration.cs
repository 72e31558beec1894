/*
 * Holds one serializable setting, a time span kept as a string in HH:MM:SS form.
 */
using System;
using System.ComponentModel;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class TimerEventConfiguration
    {
        [FriendlyName("Time Span")]
        [ToolTipText("Time span in HH:MM:SS format")]
        public string TimeSpan { get; set; }
    }
}
