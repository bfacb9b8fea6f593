namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Cell cell dto.
    /// </summary>
    public class Example01CellDto
    {
        /*====================================================================*/
        #region Public Properties
        /*====================================================================*/

        /// <summary>Message.</summary>
        public string Message;

        #endregion
    }
}
