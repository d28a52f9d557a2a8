    using System;

    namespace GoogleMobileAds.Api
    {
        /// <summary>
        /// Ad failed to load event arguments.
        /// </summary>
        public class AdFailedToLoadEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the message.
            /// </summary>
            /// <value>The message.</value>
            public string Message { get; set; }
        }
    }
