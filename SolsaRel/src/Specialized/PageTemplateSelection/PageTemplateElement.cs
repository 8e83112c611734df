/*
 * Plain data for one selectable template: caption text, description, image, and a Tag object.
 * PageTemplateSelectionControl.SelectByTag matches the Tag by reference.
 */
using System;
using System.Drawing;

namespace SolsaRel.Specialized.PageTemplateSelection
{
    public class PageTemplateElement
    {
        public String Text
        {
            get;
            set;
        }

        public String Description
        {
            get;
            set;
        }

        public Image Image
        {
            get;
            set;
        }

        public Object Tag
        {
            get;
            set;
        }
    }
}
