using System.Collections.Generic;

namespace Core.Union.LinkControl
{
    /// <summary>
    /// The sends of the current linking, kept until the wizard has counted them and clears the list.
    /// </summary>
    public class clsLinkControl
    {
        private List<LinkItem> Items = new List<LinkItem>();

        public void add(LinkItem Item)
        {
            Items.Add(Item);
        }

        public List<LinkItem> get()
        {
            return Items;
        }

        public void clear()
        {
            Items.Clear();
        }
    }
}
