/*
 * At startup, fills a list with twenty records labeled "Cell 0" to "Cell 19" and gives it to this
 * scene's scroll view through UpdateData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Example 02 scene.
    /// </summary>
    public class Example02Scene : MonoBehaviour
    {
        /*====================================================================*/
        #region Private SerializeField
        /*====================================================================*/

        /// <summary>Scroll view.</summary>
        [SerializeField]
        Example02ScrollView scrollView;

        #endregion

        /*====================================================================*/
        #region Private Event Methods
        /*====================================================================*/

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            var cells = new List<Example02CellDto>();
            // Loops twenty times, and each record's text comes from the index i.
            for (int i = 0; i < 20; i++)
            {
                var data = new Example02CellDto();
                data.Message = "Cell " + i;
                cells.Add(data);
            }

            // The view field is serialized, so the reference must be assigned in the inspector
            // before Start calls this, or it fails with a null reference.
            scrollView.UpdateData(cells);
        }

        #endregion
    }
}
