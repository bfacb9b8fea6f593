/*
 * Scroll view for the first example that feeds a list of cell records into the FancyScrollView
 * base and keeps it in step with a position controller. Awake connects the controller's position
 * events to the base class's UpdatePosition, so scrolling moves the cells. UpdateData swaps in new
 * records, tells the controller how many there are, then redraws.
 */
namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Scroll view.
    /// </summary>
    public class Example01ScrollView : FancyScrollView<Example01CellDto>
    {
        /*====================================================================*/
        #region Private SerializeField
        /*====================================================================*/

        /// <summary>Scroll position controller.</summary>
        [SerializeField]
        ScrollPositionController scrollPositionController;

        #endregion

        /*====================================================================*/
        #region Private Event Methods
        /*====================================================================*/

        /// <summary>
        /// This function is called when the script instance is being loaded.
        /// </summary>
        void Awake()
        {
            // Calls the base Awake explicitly so its own setup still runs before the listener is
            // attached.
            base.Awake();

            scrollPositionController.OnUpdatePosition
                .AddListener(UpdatePosition);
        }

        #endregion

        /*====================================================================*/
        #region Public Methods
        /*====================================================================*/

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="data">Data.</param>
        public void UpdateData(System.Collections.Generic.List<Example01CellDto> data)
        {
            // Keeps a reference to the caller's list, so later edits to that list appear only
            // after the next redraw.
            cellData = data;
            // The count is set before redrawing, so the controller's scroll range matches the new
            // data.
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }

        #endregion
    }
}
