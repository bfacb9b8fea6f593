using System;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Scroll view context.
    /// </summary>
    public class Example02ScrollViewContext
    {
        /*====================================================================*/
        #region Public Properties
        /*====================================================================*/

        /// <summary>Gets or sets the on pressed cell.</summary>
        public Action<Example02ScrollViewCell> OnPressedCell;

        /// <summary>Gets or sets the index of the selected.</summary>
        public int SelectedIndex;

        #endregion
    }
}
