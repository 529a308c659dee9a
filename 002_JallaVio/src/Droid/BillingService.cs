/*
 * Checks, buys and restores a store subscription and a one-off in-app item through the
 * Plugin.InAppBilling client, and records the outcome in App flags and a cached date string. Each
 * store call connects, works, and disconnects in a finally block, and all methods except
 * PurchaseItem first disconnect so they start from a closed connection. WasProVersionPurchased
 * scans the subscription purchases for the product and finds the latest transaction day. It then
 * caches a date one month plus two days later, or eight days later for a free trial, and both
 * CheckPurchaseStatus and PurchaseProVersion rely on it. Store exceptions in the subscription
 * paths go to CheckPurchaseError, which uses the error kind and the PurchaseDate property to
 * decide whether access is kept.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JallaVio.Helper;
using JallaVio.Interfaces;
using JallaVio.Services;
using JallaVio.Model.REST;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using JallaVio.Model.REST.Purchase;

namespace JallaVio.Droid
{
    /// <summary>
    /// Keeps per-instance date state in PurchaseDate, CheckPurchaseDate and TimeStamp, so results
    /// depend on the instance and on the order in which its methods run.
    /// </summary>
    public class BillingService : IBillingService
    {
        /// <summary>
        /// Cache over the injected database; it holds the computed expiry date as a string under
        /// cacheKeyName.
        /// </summary>
        protected readonly CacheManager CacheManager;
        /// <summary>
        /// Key for that cached string; the same key is read and written by every method here that
        /// touches the cache.
        /// </summary>
        protected string cacheKeyName { get; set; } = "PurchaseDateV6";
        /// <summary>
        /// Receives the cached date once CheckPurchaseStatus parses it; it keeps its start value
        /// when nothing is cached.
        /// </summary>
        public DateTime CheckPurchaseDate { get; set; } = new DateTime(2000, 8, 12, 0, 0, 0);
        /// <summary>
        /// Latest subscription transaction day found by WasProVersionPurchased. It is reset at the
        /// start of each scan and by PurchaseProVersion, and CheckPurchaseError compares it with
        /// TimeStamp.
        /// </summary>
        public DateTime PurchaseDate { get; set; } = new DateTime(2000, 8, 12, 0, 0, 0);

        /// <summary>
        /// Local calendar date taken when the instance is created, not when a method runs, so a
        /// long-lived instance keeps comparing against its creation day.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.Now.Date;

        public BillingService(IDatabase database)
        {
            CacheManager = new CacheManager(database);
        }

        /// <summary>
        /// Returns true only when the store lists a subscription with productId whose state is
        /// purchased, free-trial, restored or payment-pending, and whose transaction day is later
        /// than the start value of PurchaseDate.
        /// </summary>
        public async Task<bool> WasProVersionPurchased(string productId, string payload)
        {
            bool connected = false;
            IInAppBilling billing = CrossInAppBilling.Current;
            bool purchaseFound = false;
            // Closes any open connection so ConnectAsync below starts from a closed state.
            await billing.DisconnectAsync();
            int iterAll = 0;
            DateTime tmpDate = new DateTime(2020, 8, 12, 0, 0, 0);
            PurchaseState tmpState = PurchaseState.Canceled;

            try
            {
                connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return false;
                }

                // check https://developer.android.com/google/play/billing/billing_reference.html
                var items =
                    await billing.GetPurchasesAsync(ItemType.Subscription);
                // When the list is null, control leaves the try block and the method returns false
                // at its end.
                if (items != null)
                {
                    // Reset so that only transaction days from this scan decide the result.
                    PurchaseDate = new DateTime(2000, 8, 12, 0, 0, 0);
                    foreach (var item in items)
                    {
                        // Purchases for other products are skipped.
                        if (item.ProductId != productId) continue;

                        //Wenn es storniert wurde, dann Abo direkt löschen, unabhängig von der Zeit
                        if (item.State != PurchaseState.Purchased && item.State != PurchaseState.FreeTrial &&
                            item.State != PurchaseState.Restored && item.State != PurchaseState.PaymentPending)
                            continue;

                        // Acknowledges a matching purchase the store reports as unacknowledged. An
                        // exception from that call is swallowed so the scan continues.
                        if (!(item?.IsAcknowledged ?? true))
                        {
                            try
                            {
                                await CrossInAppBilling.Current.AcknowledgePurchaseAsync(item.PurchaseToken);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        iterAll += 1;
                        // Records the state of the last matching item in list order, and that
                        // state selects the free-trial rule below.
                        tmpState = item.State;
                        // Keeps only the UTC calendar day and drops the time of day, so purchases
                        // compare by day.
                        tmpDate = new DateTime(item.TransactionDateUtc.Year, item.TransactionDateUtc.Month,
                            item.TransactionDateUtc.Day, 0, 0, 0);

                        // Only a strictly later day replaces PurchaseDate. For example, items on
                        // days 3 and 10 of a month, in any order, end with day 10 and
                        // purchaseFound true.
                        if (DateTime.Compare(tmpDate, PurchaseDate) > 0)
                        {
                            PurchaseDate = tmpDate;
                            purchaseFound = true;

                        }

                    }

                    if (purchaseFound)
                    {
                        var calendar2 = CultureInfo.InvariantCulture.Calendar;
                        // Reads the value stored before this scan overwrites it below.
                        var readLastPurchaseDate =  CacheManager.ReadFromCache(cacheKeyName);

                        //add one month
                        if(tmpState == PurchaseState.FreeTrial)
                        {
                            // Free trial: the expiry is eight days after the latest transaction
                            // day.
                            tmpDate = calendar2.AddDays(PurchaseDate, 8);
                        }
                        else
                        {
                            // Paid subscription: one calendar month, then two days. The invariant
                            // calendar clamps to month end, so day 31 before a 30-day month
                            // becomes day 30, and adding two days gives day 2 of the following
                            // month.
                            tmpDate = calendar2.AddMonths(PurchaseDate, 1);

                            //Danach + 2Tage für Verzögerung von Abrechnung in den Shops                           
                            tmpDate = calendar2.AddDays(tmpDate, 2);
                        }
                        var compare = DateTime.Compare(tmpDate, TimeStamp);

                        // The toast appears only when App.ShowPurchaseDialog is set, and it shows
                        // the cached value from before the save below.
                        if (App.ShowPurchaseDialog)
                        {
                            showDelDialog();
                        }

                        // Stored with DateTime.ToString, so the format follows the current
                        // culture; CheckPurchaseStatus reads it back with DateTime.Parse.
                        CacheManager.SaveToCache(cacheKeyName, tmpDate.ToString());
                        App.HasInAppPurchase = true;
                        App.HasInAppPurchaseFromStore = true;
                        return true;
                    }

                    return false;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Fire-and-forget report, so the result does not wait for analytics.
                _ = Task.Run(() => AnalyticsService.Report(purchaseEx));

                // Passes PurchaseDate as it stands. That value was reset above only if the
                // purchase list was already fetched; otherwise it carries the value left by an
                // earlier call on this instance.
                return await CheckPurchaseError(purchaseEx, PurchaseDate);
            }
            catch (Exception ex)
            {
                // Other exceptions are reported, and the method then returns false after the
                // finally block.
                _ = Task.Run(() => AnalyticsService.Report(ex));
            }
            finally
            {
                // Disconnects only if ConnectAsync returned true; if ConnectAsync threw, connected
                // is still false.
                if (connected)
                {
                    await billing.DisconnectAsync();
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a five-second toast at the bottom with the error text and the date string
        /// currently in the cache. The default empty error gives a message with only the date.
        /// </summary>
        public void showDelDialog(string Error = "")
        {
            string tempDate = CacheManager.ReadFromCache(cacheKeyName);

            ToastConfig config = new ToastConfig("Purchase: " + Error + " - " + tempDate);

            config.SetDuration(5000);
            config.Position = ToastPosition.Bottom;
            config.BackgroundColor = Xamarin.Forms.Color.FromHex("#000000");
            config.MessageTextColor = Xamarin.Forms.Color.FromHex("#8FFF00");
            // Adds a dismiss button labelled OK in the same text colour.
            config.Action = new ToastAction().SetText("OK").SetTextColor(Xamarin.Forms.Color.FromHex("#8FFF00"));

            UserDialogs.Instance.Toast(config);
        }

        /// <summary>
        /// Parses the cached date into CheckPurchaseDate, then returns the store result of
        /// WasProVersionPurchased and mirrors it in the App flags. The return value depends only on
        /// the store check.
        /// </summary>
        public async Task<bool> CheckPurchaseStatus(string productId, string payload)
        {

            string tmpDate = CacheManager.ReadFromCache(cacheKeyName);

            if(!string.IsNullOrEmpty(tmpDate))
            {
                // Parses with the current culture, which matches the ToString call used when
                // saving.
                CheckPurchaseDate = DateTime.Parse(tmpDate);
            }

            //Compare Date, später kommt das Feld aus Storage
            var compare = DateTime.Compare(this.TimeStamp, CheckPurchaseDate);

            if (await WasProVersionPurchased(productId, payload))
            {
                App.HasInAppPurchase = true;
                App.HasInAppPurchaseFromStore = true;

                return true;
            }

            // On false only HasInAppPurchase is cleared; HasInAppPurchaseFromStore keeps whatever
            // value it had before.
            App.HasInAppPurchase = false;

            return false;
        }

        /// <summary>
        /// Turns a store exception into a keep-access decision. It sets InAppBillingMessage for the
        /// error kind and clears HasInAppPurchase. It returns true for AlreadyOwned, and for
        /// GeneralError, AppStoreUnavailable, ServiceUnavailable and UserCancelled when
        /// PurchaseDateFromStore is on or after TimeStamp.
        /// </summary>
        public async Task<bool> CheckPurchaseError(InAppBillingPurchaseException purchaseEx, DateTime PurchaseDateFromStore)
        {
            // Non-negative when the store date is TimeStamp's day or later. A store date one day
            // before TimeStamp gives a negative value, and those four cases then fall through to
            // false.
            int checkDate = DateTime.Compare(PurchaseDateFromStore, TimeStamp);

            //Toast anzeigen wenn abo gelöscht wird
            if (App.ShowPurchaseDialog)
            {
                showDelDialog(purchaseEx.PurchaseError.ToString());
            }

            // Cleared before the switch; only the branches that set it again restore access.
            App.HasInAppPurchase = false;

            // Runs the switch on a thread-pool task, so the App fields are written from that task
            // rather than the calling thread.
            return await Task.Run(() =>
            {
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.GeneralError:
                        App.InAppBillingMessage = "GeneralError";

                        //Vor aktuelles Abo nicht entfernen
                        if (checkDate >= 0)
                        {
                            return true;
                        }
                        break;
                    case PurchaseError.AppStoreUnavailable:
                        App.InAppBillingMessage = "AppStoreUnavailable";

                        //Vor aktuelles Abo nicht entfernen
                        if (checkDate >= 0)
                        {
                            App.HasInAppPurchase = true;
                            return true;
                        }
                        break;
                    case PurchaseError.ServiceUnavailable:
                        App.InAppBillingMessage = "ServiceUnavailable";

                        //Vor aktuelles Abo nicht entfernen
                        if (checkDate >= 0)
                        {
                            //App aktivieren
                            App.HasInAppPurchase = true;
                            return true;
                        }
                        break;
                    case PurchaseError.UserCancelled:
                        App.InAppBillingMessage = "UserCancelled";

                        //Vor aktuelles Abo nicht entfernen
                        if (checkDate >= 0)
                        {
                            //App aktivieren
                            App.HasInAppPurchase = true;
                            return true;
                        }
                        break;
                    // AlreadyOwned grants access whatever the date and also marks it as coming
                    // from the store.
                    case PurchaseError.AlreadyOwned:
                        App.InAppBillingMessage = "AlreadyOwned";

                        //App aktivieren, da Abo bereits vorhanden
                        App.HasInAppPurchase = true;
                        App.HasInAppPurchaseFromStore = true;
                        return true;
                    // RestoreFailed returns false and leaves InAppBillingMessage as it was.
                    case PurchaseError.RestoreFailed:
                        return false;

                    // This case and the ones after it only set a message and then return false.
                    case PurchaseError.PaymentNotAllowed:
                        App.InAppBillingMessage = "PaymentNotAllowed";
                        break;
                    case PurchaseError.PaymentInvalid:
                        App.InAppBillingMessage = "PaymentInvalid";
                        break;
                    case PurchaseError.BillingUnavailable:
                        App.InAppBillingMessage = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.DeveloperError:
                        App.InAppBillingMessage = "DeveloperError";
                        break;
                    default:
                        App.InAppBillingMessage = "GeneralError";
                        break;
                }

                return false;
            });
        }

        /// <summary>
        /// Starts a subscription purchase, acknowledges it, then confirms it through
        /// WasProVersionPurchased. It returns true only if that confirmation finds the
        /// subscription.
        /// </summary>
        public async Task<bool> PurchaseProVersion(string productId, string payload)
        {
            bool connected = false;
            IInAppBilling billing = CrossInAppBilling.Current;

            await billing.DisconnectAsync();
            // Reset so a store exception here hands CheckPurchaseError the start value rather than
            // a day from an earlier check.
            PurchaseDate = new DateTime(2000, 8, 12, 0, 0, 0);

            try
            {
                connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    App.HasInAppPurchase = false;

                    return false;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, null);

                if (purchase != null)
                {
                    // Accepts the same four states as the scan; any other state, or a null
                    // purchase, falls through to false.
                    if (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.FreeTrial || purchase.State == PurchaseState.Restored || purchase.State == PurchaseState.PaymentPending)
                    {
                        try
                        {
                            // Acknowledges only when a token is present. Failures are swallowed so
                            // the confirmation below still runs.
                            if (!String.IsNullOrEmpty(purchase.PurchaseToken))
                            {
                                await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // The nested call disconnects and reconnects on its own, and the finally
                        // block below disconnects again afterwards.
                        if (await WasProVersionPurchased(productId, payload))
                        {
                            App.HasInAppPurchase = true;
                            return true;
                        }

                        // Set when the store returned an accepted purchase but the scan did not
                        // confirm it.
                        App.InAppBillingMessage = "PaymentInvalid";
                        App.HasInAppPurchase = false;

                        return false;
                    }
                }

                App.HasInAppPurchase = false;

                return false;


            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                _ = Task.Run(() => AnalyticsService.Report(purchaseEx));

                return await CheckPurchaseError(purchaseEx, PurchaseDate);
            }
            catch (Exception ex)
            {
                _ = Task.Run(() => AnalyticsService.Report(ex));
            }
            finally
            {
                // Disconnects whether or not the connection succeeded, unlike
                // WasProVersionPurchased.
                await billing.DisconnectAsync();
            }

            App.HasInAppPurchase = false;

            return false;
        }

        /// <summary>
        /// Gets the in-app billing purchase information.
        /// </summary>
        /// <returns>The product info.</returns>
        /// <param name="productId">Product identifier.</param>
        public async Task<PurchaseItemModel> GetPurchaseProVersionInfo(string productId)
        {
            var productIds = new[] { productId };
            var billing = CrossInAppBilling.Current;
            await billing.DisconnectAsync();

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return null;
                }

                // Asks the store for the single requested subscription id.
                var items = await billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                PurchaseItemModel purchaseModal = new PurchaseItemModel();
                // If several items come back, the fields of the last one remain. An empty list
                // returns a model with nothing set, and a null list throws here and ends in the
                // general catch, which returns null.
                foreach (var item in items)
                {
                    purchaseModal.Name = item.Name;
                    purchaseModal.Description = item.Description;
                    purchaseModal.LocalizedPrice = item.LocalizedPrice;
                }

                return purchaseModal;
            }
            catch (InAppBillingPurchaseException)
            {
                // Something happened.
            }
            catch (Exception ex)
            {
                _ = Task.Run(() => AnalyticsService.Report(ex));
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return null;
        }


        /// <summary>
        /// Restores the purchase of the in-app billing purchase.
        /// </summary>
        /// <returns>The purchased in-app billing item.</returns>
        public async Task<bool> RestorePurchasedItem(string productId)
        {
            // Returns true when any subscription for productId is in an accepted state. Unlike
            // WasProVersionPurchased, it caches a date derived from TimeStamp rather than from the
            // store.
            var billing = CrossInAppBilling.Current;
            await billing.DisconnectAsync();

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    // Not connected to store.
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

                Console.WriteLine("RestorePurchasedItem purchases {0}", purchases);
                Console.WriteLine("RestorePurchasedItem purchases string {0}", purchases.ToString());

                if (purchases != null &&
                    purchases.Any(p =>
                        p.ProductId == productId && (
                            p.State == PurchaseState.Purchased ||
                            p.State == PurchaseState.FreeTrial ||
                            p.State == PurchaseState.Restored ||
                            p.State == PurchaseState.PaymentPending
                        )
                    )
                )
                {
                    // Takes the first purchase with the product id, whatever its state, and
                    // acknowledges it if the store marks it unacknowledged. Acknowledge failures
                    // are swallowed.
                    var localPurchase = purchases?.FirstOrDefault(p => p.ProductId == productId);
                    if (!(localPurchase?.IsAcknowledged ?? true))
                    {
                        try
                        {
                            await CrossInAppBilling.Current.AcknowledgePurchaseAsync(localPurchase.PurchaseToken);
                        }
                        catch (Exception)
                        { }
                    }

                    //gefundenen Kauf ins Memory 
                    var calendar2 = CultureInfo.InvariantCulture.Calendar;
                    // Local variable, separate from the PurchaseDate property, set to TimeStamp
                    // plus one day. The cached value is therefore the day after the instance was
                    // created.
                    var PurchaseDate = calendar2.AddDays(TimeStamp, 1);
                    CacheManager.SaveToCache(cacheKeyName, PurchaseDate.ToString());
                    
                    App.HasInAppPurchase = true;
                    App.HasInAppPurchaseFromStore = true;

                    return true;
                }
                else App.HasInAppPurchase = false;


                return false;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Store exceptions are written to the console only, are not sent to analytics, and
                // end in false.
                Console.WriteLine("RestorePurchasedItem purchaseEx {0}", purchaseEx);
                Console.WriteLine("RestorePurchasedItem purchaseEx ToString {0}", purchaseEx.ToString());

                // Something bad has occurred
            }
            catch (Exception ex)
            {
                _ = Task.Run(() => AnalyticsService.Report(ex));

                Console.WriteLine("RestorePurchasedItem ex {0}", ex);
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            // Reached after either catch block.
            App.HasInAppPurchase = false;

            return false;
        }

        /// <summary>
        /// Buys a one-off in-app product and returns it as a PurchaseModel with a validity of one
        /// month. It returns null when not connected, when no purchase comes back, when the state
        /// is not Purchased, when consuming fails, or on any exception.
        /// </summary>
        public async Task<PurchaseModel> PurchaseItem(string productId, string payload)
        {
            // Unlike the subscription methods, this one does not disconnect before connecting.
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true);

                if (!connected)
                {
                    return null;
                }

                // Uses ItemType.InAppPurchase, not Subscription, so this is a separate product
                // kind from the subscription checks.
                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, null);

                if (purchase == null)
                {
                    return null;
                }
                if (purchase.State == PurchaseState.Purchased)
                {

                    var validityInMonths = 1;

                    // On iOS the purchase is returned without being consumed.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Maps the plugin's enum values to the app's enums by name. When TryParse
                        // finds no matching name, the out variable gets the default value of the
                        // target enum.
                        Enum.TryParse(purchase.ConsumptionState.ToString(), out Model.REST.Purchase.PurchaseStates.ConsumptionState consumption_state);
                        Enum.TryParse(purchase.State.ToString(), out Model.REST.Purchase.PurchaseStates.PurchaseState purchase_state);

                        PurchaseModel purchaseModel = new PurchaseModel
                        {
                            AutoRenewing = purchase.AutoRenewing,
                            ConsumptionState = consumption_state,
                            PurchaseState = purchase_state,
                            Id = purchase.Id,
                            IsAcknowledged = purchase.IsAcknowledged,
                            Payload = purchase.Payload,
                            ProductId = purchase.ProductId,
                            PurchaseToken = purchase.PurchaseToken,
                            TransactionDateUtc = purchase.TransactionDateUtc,
                            ValidityInMonths = validityInMonths,
                            OsType = Model.REST.Purchase.PurchaseStates.OsType.iOS
                        };
                        return purchaseModel;
                    }

                    // Consume purchase
                    if (await CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken))
                    {
                        Enum.TryParse(purchase.ConsumptionState.ToString(), out Model.REST.Purchase.PurchaseStates.ConsumptionState consumption_state);
                        Enum.TryParse(purchase.State.ToString(), out Model.REST.Purchase.PurchaseStates.PurchaseState purchase_state);

                        PurchaseModel purchaseModel = new PurchaseModel
                        {
                            AutoRenewing = purchase.AutoRenewing,
                            ConsumptionState = consumption_state,
                            PurchaseState = purchase_state,
                            Id = purchase.Id,
                            IsAcknowledged = purchase.IsAcknowledged,
                            Payload = purchase.Payload,
                            ProductId = purchase.ProductId,
                            PurchaseToken = purchase.PurchaseToken,
                            TransactionDateUtc = purchase.TransactionDateUtc,
                            ValidityInMonths = validityInMonths,
                            OsType = Model.REST.Purchase.PurchaseStates.OsType.Android
                        };

                        return purchaseModel;
                    }
                }

                return null;
            }
            catch (InAppBillingPurchaseException)
            {
                // Something bad has occurred

                return null;
            }
            catch (Exception)
            {
                // Something bad has occurred

                return null;
            }
            finally
            {
                // Runs on every path, including the early null returns.
                await billing.DisconnectAsync();
            }
        }
    }
}
