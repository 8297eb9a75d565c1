/*
 * Keeps app settings and persisted cart data as strings in the given IStorage, under one fixed key
 * per property. Values are converted to and from bool, int and long on each access. Nothing is
 * cached, so every get reads storage again.
 */
using Services;
using Utils;

namespace Misalio;

public class Cfg
{
    public static readonly string AppleId = "YOUR_APPLE_APP_ID";
    internal static readonly string GooglePackageId = "com.misalio.misalio";
    readonly IStorage _storage;

    /// <summary>
    /// Whole seconds since 1970-01-01, measured from local time. For example, a local time exactly
    /// one day past that start gives 86400.
    /// </summary>
    internal static long CurrentTimestamp => (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;

    public Cfg(IStorage storage)
    {
        _storage = storage;
    }


    internal bool FirstRun
    {
        // Reads true until a non-empty value is stored. Setting true stores null, and setting
        // false stores "false".
        get => _storage.LoadString("SearchPage.FirstRun").IsEmpty();
        set => _storage.SaveString("SearchPage.FirstRun", value ? null : "false");
    }

    public string? MarketRef
    {
        get => _storage.LoadString("InstallReferrerBroadcastReceiver.INSTALL_REFERRER");
        set => _storage.SaveString("InstallReferrerBroadcastReceiver.INSTALL_REFERRER", value);
    }

    internal int RunNumber
    {
        get
        {
            var j = _storage.LoadString("Cfg.RunNumber");
            // A missing or unparsable value reads as 0.
            return j is not null && int.TryParse(j, out var v) ? v : 0;
        }
        set => _storage.SaveString("Cfg.RunNumber", value.ToString());
    }

    internal bool IsReviewed
    {
        // A stored "true" means set. Setting false stores null, so the key then reads as empty.
        get => !_storage.LoadString("Cfg.IsReviewed").IsEmpty();
        set => _storage.SaveString("Cfg.IsReviewed", value ? "true" : null);
    }

    internal long ReviewEnabledTimestamp
    {
        get
        {
            var j = _storage.LoadString("Cfg.ReviewEnabledTimestamp");
            return j is not null && int.TryParse(j, out var v) ? v : 0;
        }
        set => _storage.SaveString("Cfg.ReviewEnabledTimestamp", value.ToString());
    }

    internal long LastNotNowTimestamp
    {
        get
        {
            var j = _storage.LoadString("Cfg.LastNotNowTimestamp");
            return j is not null && int.TryParse(j, out var v) ? v : 0;
        }
        set => _storage.SaveString("Cfg.LastNotNowTimestamp", value.ToString());
    }

    internal long LastNotNowRunNumber
    {
        get
        {
            var j = _storage.LoadString("Cfg.LastNotNowRunNumber");
            return j is not null && int.TryParse(j, out var v) ? v : 0;
        }
        set => _storage.SaveString("Cfg.LastNotNowRunNumber", value.ToString());
    }

    public string? SharedBonusCode
    {
        get => _storage.LoadString("Cfg.SharedBonusCode");
        set => _storage.SaveString("Cfg.SharedBonusCode", value);
    }

    public string? CartItemsJson
    {
        get => _storage.LoadString("Cart.Items");
        set => _storage.SaveString("Cart.Items", value);
    }

    public string? CartLegacyItemsJson
    {
        get => _storage.LoadString("CartItem.All");
        set => _storage.SaveString("CartItem.All", value);
    }

    public bool Checkout_IsPaypalMethod
    {
        get => !_storage.LoadString("Checkout_IsPaypalMethod").IsEmpty();
        set => _storage.SaveString("Checkout_IsPaypalMethod", value ? "true" : null);
    }

    public bool Camera_AutoAddToCart
    {
        // Unlike the other flags, this one defaults to true. A missing key reads as "true", and
        // only a stored "false" turns it off.
        get => _storage.LoadString("Camera_AutoAddToCart", "true") == "true";
        set => _storage.SaveString("Camera_AutoAddToCart", value ? "true" : "false");
    }
}
