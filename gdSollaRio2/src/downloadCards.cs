/*
 * Fetches the card list as XML from a fixed feed URL, reads it into the shared
 * SamplePlugin.CardsDataset and reports the outcome through Callback. Callback must be set before
 * DownloadCardsData runs. It is invoked on the calling thread once the download ends, with a
 * message for success or the exception text for failure.
 */
using System;
using System.IO;
using System.Net;

namespace gdSollaRio2
{
    class downloadCards
    {
        internal delegate void DownloadCardsCallback(bool success, string msg);

        private DownloadCardsCallback callback;

        internal DownloadCardsCallback Callback
        {
            get { return callback; }
            set { callback = value; }
        }

        internal void DownloadCardsData()
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // Open an updated version
                    using (Stream stream = client.OpenRead("http://www.cardfeed.example/Finance/rss/carddb.xml"))
                    {
                        SamplePlugin.CardsDataset.ReadXml(stream);
                    }

                    // This call sits inside the try, so if the callback itself throws, the catch
                    // below runs the callback a second time with success false.
                    callback(true, "Cards data downloaded correctly");
                }
                catch (WebException e)
                {
		            SamplePlugin.logException(e);
                    callback(false, e.Message);
                }
                catch (Exception e)
                {
                    callback(false, e.Message);
		            SamplePlugin.logException(e);
                }
            }
        }
    }
}
