/*
 * Configures how a user step appears in the historical view: whether it is shown, its text and a
 * list of title/value details. The constructor makes the step visible, with empty text and no
 * details. SearchForText matches the text first, then the title and value of each detail in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class UserStepSouvenirConfiguration
    {
        public UserStepSouvenirConfiguration()
        {
            Show = true;
            Text = new DesignerLocalizedString();
            Details = new List<TitleValueLocalizedString>();
        }

        [UnlocalizedCategory("Historical View Configuration")]
        [FriendlyName("Show in History")]
        public bool Show { get; set; }

        [UnlocalizedCategory("Historical View Configuration")]
        public DesignerLocalizedString Text { get; set; }

        [UnlocalizedCategory("Historical View Configuration")]
        [FriendlyName("History Details")]
        public List<TitleValueLocalizedString> Details { get; set; }

        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Text, searchTerm, out matchingText))
            {
                return true;
            }

            // Details has a public setter and may be null, so it is tested before the loop.
            if (Details != null)
            {
                foreach (var item in Details)
                {
                    // Each detail's title is tried before its value, and the first hit ends the
                    // search with that match.
                    if (DesignerWorkflowSearch.TryMatchString(item.Title, searchTerm, out matchingText))
                    {
                        return true;
                    }
                    if (DesignerWorkflowSearch.TryMatchString(item.Value, searchTerm, out matchingText))
                    {
                        return true;
                    }
                }
            }

            matchingText = null;
            return false;
        }
    }
}
