/*
 * Mutable record describing one route: destination, gateway, on-link flag, metric and a type
 * string.
 */
using System;

namespace AppService.Network
{
    public sealed record RouteConfig
    {
        private string to;
        private string via;
        private bool onLink;
        private uint metric;
        private string type;

        public string To { get => this.to; set => this.to = value; }

        public string Via { get => this.via; set => this.via = value; }

        public bool OnLink { get => this.onLink; set => this.onLink = value; }

        public uint Metric { get => this.metric; set => this.metric = value; }

        public string Type { get => this.type; set => this.type = value; }

        /// <summary>
        /// String fields start empty rather than null; OnLink starts false and Metric starts at 0.
        /// </summary>
        public RouteConfig()
        {
            to = string.Empty;
            via = string.Empty;
            type = string.Empty;
        }
    }
}
