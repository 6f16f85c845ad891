// Test switch of the billing stand-ins (cn.paysdk.unity and Unity IAP): they answer unpaid unless a
// test sets it. Nothing in the game or the player sets it.
namespace Stubs
{
    public static class Billing
    {
        /// <summary>For tests only: true makes payments asked for from now on answer paid.</summary>
        public static bool answerPaid = false;
    }
}
