/*
 * Stores rate URLs keyed by the triple of version, SKU and channel. The four-argument Add replaces
 * any entry with the same triple, so that it keeps one entry per triple. Find looks an entry up,
 * and GetUrl returns its URL or an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.RenroTia.ElromexTools
{
    class RateUrl
    {
        public string Version;
        public PixieSKUCode SKU;
        public string Channel;
        public string URL;
        public RateUrl(string version, PixieSKUCode sku, string channel, string url)
        {
            this.Version = version;
            this.SKU = sku;
            this.Channel = channel;
            this.URL = url;
        }
    }
    class RateUrls : List<RateUrl>
    {
        private static readonly int GeoID_Germany = 94;
        private static readonly int GeoID_France = 84;
        private static readonly int GeoID_UK = 242;
        private static readonly int GeoID_Italy = 118;
        private static readonly int GeoID_USA = 244;
        public RateUrls()
        {
        }
        public void Add(string version, PixieSKUCode sku, string channel, string url)
        {
            // Removing the old entry first keeps this Add from leaving two entries for the same
            // triple.
            RateUrl rateUrl = Find(version, sku, channel);
            if (rateUrl != null)
            {
                Remove(rateUrl);
            }
            // The argument is a RateUrl, so this calls the inherited List<RateUrl>.Add rather than
            // this method again.
            Add(new RateUrl(version, sku, channel, url));
        }
        public RateUrl Find(string version, PixieSKUCode sku, string channel)
        {
            // The string comparisons are exact and case-sensitive, and a null version or channel
            // only matches null.
            return Find((RateUrl obj) => { return obj.Version == version && obj.SKU == sku && obj.Channel == channel; });
        }
        public string GetUrl(string version, PixieSKUCode sku, string channel)
        {
            RateUrl rateUrl = Find(version, sku, channel);
            if (rateUrl != null)
            {
                return rateUrl.URL;
            }
            // An empty string, not null, signals that no URL is registered for the triple.
            return string.Empty;
        }
    }
}
