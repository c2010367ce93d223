/*
 * Posts the data loaded by EinkaufsberaterV2 as JSON to the configured URL and calls
 * CommitTransfer only when the response has a success status.
 */
using privitix.classes.entity;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace privitix.classes
{
    public class EinkaufsberaterWebInterface
    {
        public async Task<HttpResponseMessage> PostExport()
        {
            try
            {
                Uri einkaufsberaterUri = new Uri(GlobalVars.Setting.EinkaufsberaterUrl);
                EinkaufsberaterV2 einkaufsBerater = new EinkaufsberaterV2();
                einkaufsBerater.LoadData();

                string json = einkaufsBerater.ToString();
                // No JSON means nothing to send: null is returned without a request, the same
                // value as on an exception.
                if (json == null)
                    return null;

                StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                using (var httpClient = new HttpClient() { BaseAddress = einkaufsberaterUri })
                {
                    // The configured authentication value is sent unchanged as the authorization
                    // header, without header validation.
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("authorization", GlobalVars.Setting.EinkaufsberaterAuthentication );
                    // An empty relative path posts to the configured URL itself.
                    HttpResponseMessage result = await httpClient.PostAsync("", content);

                    if (result.IsSuccessStatusCode)
                    {
                        await einkaufsBerater.CommitTransfer();                          
                    }
                    // Non-success responses are returned too, without CommitTransfer, so the
                    // caller must check the status.
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "EinkaufsberaterWebInterface.PostExport");
                return null;
            }
        }
    }
}
