/*
 * Holds the name used to request the API HttpClient from IHttpClientFactory.
 */
namespace Prinozo.Mobile.Shared;

public class SharedConstants
{
	public const string HttpClientName = "PrinozoApi";
}
