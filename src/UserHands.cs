/*
 * Read-only record of one user's ID and the content of each hand; either hand may be null, so
 * callers must check HasValue before use.
 */
namespace nuitrack
{
    public class UserHands
    {
        private int userId;
        private HandContent? leftHand;
        private HandContent? rightHand;

        public UserHands(int userId, HandContent? leftHand, HandContent? rightHand)
        {
            this.userId = userId;
            this.leftHand = leftHand;
            this.rightHand = rightHand;
        }

        public int UserId
        {
            get { return this.userId; }
        }

        public HandContent? LeftHand
        {
            get { return this.leftHand; }
        }

        public HandContent? RightHand
        {
            get { return this.rightHand; }
        }
    }
}
