using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace dotgametracker
{
    /// <summary>
    /// Client of the game statistics tracker. Each tracked event goes as an HTTP POST to http://host:port/path,
    /// a form of the game id, the key, the event id and the event's values. Sends run in the background;
    /// one that fails is only traced, so the game goes on.
    /// </summary>
    public class Tracker : IDisposable
    {
        /// <summary>
        /// A send that hangs is dropped after 10 seconds, so the wait in Dispose takes at most
        /// about that long for each send.
        /// </summary>
        private HttpClient my_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
        /// <summary>
        /// Holds every send started and never removes one, so Dispose waits for all of them. It is
        /// only touched under its own lock.
        /// </summary>
        private List<Task> my_sends = new List<Task>();
        private Uri my_uri;
        private int my_game_id;
        private string my_key;

        public Tracker(int game_id, string host, int port, string path, string key)
        {
            my_uri = new UriBuilder("http", host, port, path).Uri;
            my_game_id = game_id;
            my_key = key;
        }

        public void track(int event_id, Dictionary<string, object> values)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            // Invariant culture keeps numbers free of culture-specific digits or separators: game
            // id 4 always goes as "4".
            form.Add(new KeyValuePair<string, string>("game", my_game_id.ToString(CultureInfo.InvariantCulture)));
            form.Add(new KeyValuePair<string, string>("key", my_key));
            form.Add(new KeyValuePair<string, string>("event", event_id.ToString(CultureInfo.InvariantCulture)));
            foreach (KeyValuePair<string, object> value in values)
                form.Add(new KeyValuePair<string, string>(value.Key, Convert.ToString(value.Value, CultureInfo.InvariantCulture)));
            // The form is encoded here, before the background send, so changing the dictionary
            // afterwards does not change what is sent.
            FormUrlEncodedContent content = new FormUrlEncodedContent(form);
            lock (my_sends)
                my_sends.Add(Task.Run(() => Send(content)));
        }

        private async Task Send(HttpContent content)
        {
            try
            {
                using (HttpResponseMessage response = await my_client.PostAsync(my_uri, content))
                    response.EnsureSuccessStatusCode();
            }
            catch (Exception e)
            {
                // Every failure is caught, so no send task faults and Task.WaitAll in Dispose does
                // not throw for one.
                Trace.WriteLine("Tracker: " + e.Message);
            }
        }

        // waits for the sends under way, so that a report sent just before the game ends arrives
        public void Dispose()
        {
            lock (my_sends)
                Task.WaitAll(my_sends.ToArray());
            my_client.Dispose();
        }
    }
}
