using System.Collections;

namespace solroVo.WebDevHelper.UserInterface.PageTools
{
    /// <summary>
    /// Implements the NameValueSet object that is passed back from the page.
    /// </summary>
    internal sealed class NameValueSet : Interop.IBHONameValueSet
    {
        private Hashtable _itemTable;
        private Hashtable _specifiedNames;

        public NameValueSet()
        {
            _itemTable = new Hashtable();
            _specifiedNames = new Hashtable();
        }

        /// <summary>
        /// Gets a IDictionary containing the items in the set.
        /// </summary>
        public IDictionary Items
        {
            get { return _itemTable; }
        }

        /// <summary>
        /// Checks to see if the specified name is a specified item.
        /// </summary>
        /// <param name="name">The name of the item in the set.</param>
        /// <returns>true if the item is specified in the source; otherwise, false.</returns>
        public bool IsSpecified(string name)
        {
            return _specifiedNames.Contains(name);
        }

        int Interop.IBHONameValueSet.AddItem(string bstrName, string bstrValue, int fSpecified)
        {
            // Names that start with "__wdh" are never stored.
            if (!bstrName.StartsWith("__wdh"))
            {
                // A repeated name overwrites the earlier value.
                _itemTable[bstrName] = bstrValue;
                if (fSpecified != Interop.FALSE)
                {
                    // Only the key matters here. The value is a placeholder so that IsSpecified
                    // can use Contains.
                    _specifiedNames[bstrName] = string.Empty;
                }
            }
            // S_OK is returned for every call, including names that were skipped.
            return Interop.S_OK;
        }
    }
}
