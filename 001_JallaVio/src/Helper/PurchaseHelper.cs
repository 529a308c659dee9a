using System;
using JallaVio.Services;

namespace JallaVio.Helper
{
    public static class PurchaseHelper
    {
        /// <summary>
        /// Re-evaluates the purchase state from the purchase known from the last login, so a
        /// purchase that ran out meanwhile counts as Light.
        /// </summary>
        public static void CheckPurchaseSate()
        {
            if (AppService.Purchase == null)
                return;
            AppService.PurchaseSate = AppService.Purchase.PurchaseDateExpired.ToUniversalTime() > DateTime.UtcNow
                ? AppService.PurchaseStates.Premium
                : AppService.PurchaseStates.Light;
        }
    }
}
