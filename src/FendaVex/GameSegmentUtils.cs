/*
 * Walks the segment links forward and counts the user-action segments that have already ended at
 * the given time.
 */
namespace FendaVex
{
    /// <summary>
    /// Utility methods for GameSegments.
    /// </summary>
    public static class GameSegmentUtils
    {
        /// <summary>
        /// This is used for calculating points. Pretty straightforward
        /// </summary>
        public static int GetIndexOfLastUserAction(GameSegment startingGameSegment, float time)
        {
            int indexOfLastAction = -1;
            GameSegment segmentToReview = startingGameSegment;

            while (segmentToReview != null)
            {
                if (segmentToReview.UserAction == GameUtils.UserAction.None)
                {
                    segmentToReview = segmentToReview.GetNextGameSegment();
                    continue;
                }

                // Segments without an action are skipped, and the walk stops at the first action
                // segment not yet ended. With actions ending at 2, 4 and 6, time 5 gives 1 and
                // time 1 gives -1.
                if (time < segmentToReview.EndTime)
                {
                    break;
                }
                        
                indexOfLastAction++;
                segmentToReview = segmentToReview.GetNextGameSegment();
            }

            return indexOfLastAction;
        }
    }
}
