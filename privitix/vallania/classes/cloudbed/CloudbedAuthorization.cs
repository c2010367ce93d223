/*
 * Holds an access token with its expiry, which starts at DateTime.MinValue, and maps the success
 * flag of a token check reply.
 */
using System;
using Newtonsoft.Json;

namespace vallania.classes.cloudbed
{
   internal class CloudbedAuthorization
   {
      public String AuthorizationToken { get; set; }
      public DateTime ExpiresAt { get; set; } = DateTime.MinValue;
   }

   internal class CloudbedAccessTokenCkeck
   {
      [JsonProperty("success")]
      public bool Success { get; set; }
   }
}
