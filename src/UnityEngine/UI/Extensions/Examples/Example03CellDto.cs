namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Cell cell dto.
    /// </summary>
    public class Example03CellDto
    {
        /*====================================================================*/
        #region Public Properties
        /*====================================================================*/

        /// <summary>Message.</summary>
        public string Message;

        #endregion
    }
}
