/*
 * Base of the publisher controller: checks that a notification is signed with the hosting entry's
 * token. The X-Talvoria-Signature header holds the hex HMAC-SHA256 of the raw UTF-8 body, keyed with
 * the entry's SignatureToken; its letter case is ignored and a missing header fails.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Talvoria.Optimizely.CMS.Configuration;

namespace Talvoria.Optimizely.CMS.Api;

public abstract class TalvoriaPublisherBase : ControllerBase
{
  protected bool VerifySignature(HostingEntry hostingEntry, string body)
  {
    var expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes(hostingEntry.SignatureToken), Encoding.UTF8.GetBytes(body));
    return string.Equals(Request.Headers["X-Talvoria-Signature"], Convert.ToHexString(expected), StringComparison.OrdinalIgnoreCase);
  }
}
