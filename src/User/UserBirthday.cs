/*
 * Stores a birthday as a month and a day, fixed once built; UserManager compares it with today's
 * date.
 */
namespace User
{
    [System.Serializable]
    public class UserBirthday
    {
        public readonly int Month;
        public readonly int Day;

        internal UserBirthday(int month, int day)
        {
            Month = month;
            Day = day;
        }
    }
}
