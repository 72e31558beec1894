/*
 * Holds OpenID Connect settings as a plain mutable object, with no validation or behaviour of its
 * own.
 */
namespace Engine.Scripting2.Runtime.Lib;

public class OpenIDConnectParameters {
    /// <summary>
    /// ClientId, Authority and Scope start empty rather than null. The nullable members stay null
    /// until they are set, which leaves their defaults to whatever reads them.
    /// </summary>
    public string ClientId { get; set; } = string.Empty;
    public string Authority { get; set; } = string.Empty;
    public string Scope { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? ResponseType { get; set; }
    public string? ResponseMode { get; set; }
    public IReadOnlyList<string>? AdditionalEndpointBaseAddresses { get; set; }
    public bool? ValidateIssuer { get; set; }
    public bool? ValidateAudience { get; set; }
    public bool? ValidateEndpoints { get; set; }
    public bool? ValidateLifetime { get; set; }
    public bool? PrivateSession { get; set; }
    public bool? PrefillUserEmail { get; set; }
    public bool? RequireHttpsMetadata { get; set; }
    public IReadOnlyDictionary<string, string>? AdditionalParameters { get; set; }
}
