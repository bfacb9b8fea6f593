/*
 * Creates twenty sample records when the scene starts and hands the list to the scroll view, which
 * shows one cell for each record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Example 03 scene.
    /// </summary>
    public class Example03Scene : MonoBehaviour
    {
        /*====================================================================*/
        #region Private SerializeField
        /*====================================================================*/

        /// <summary>Scroll view.</summary>
        [SerializeField]
        Example03ScrollView scrollView;

        #endregion

        /*====================================================================*/
        #region Private Event Methods
        /*====================================================================*/

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            var cells = new List<Example03CellDto>();
            // Index i runs from 0 to 19, so messages read "Cell 0" through "Cell 19".
            for (int i = 0; i < 20; i++)
            {
                var data = new Example03CellDto();
                data.Message = "Cell " + i;
                cells.Add(data);
            }

            // The scroll view comes only from the inspector; this line throws if that reference
            // was never set.
            scrollView.UpdateData(cells);
        }

        #endregion
    }
}
