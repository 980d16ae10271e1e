// Stand-in for the Microsoft Graph v4 SDK's models (see GraphServiceClient.cs): only the members the hub reads or sets,
// named as Graph v1.0's JSON names them.
using System.Text.Json.Serialization;

namespace Microsoft.Graph;

public class Entity
{
    /// <summary>
    /// The Graph SDK's Entity also has ODataType and AdditionalData, which keeps unknown JSON
    /// members; here only Id exists, so any other member without a property is dropped on read.
    /// </summary>
    [JsonPropertyName("id")] public string Id { get; set; }
}

public class DirectoryObject : Entity
{
}

public class User : DirectoryObject
{
    public string DisplayName { get; set; }
    public string GivenName { get; set; }
    public string Surname { get; set; }
    public IEnumerable<string> BusinessPhones { get; set; }
    public string MobilePhone { get; set; }
    public string Mail { get; set; }
    public string JobTitle { get; set; }
    public string OfficeLocation { get; set; }
    public string OnPremisesSamAccountName { get; set; }
    public string Department { get; set; }
    public OnPremisesExtensionAttributes OnPremisesExtensionAttributes { get; set; }
}

public class OnPremisesExtensionAttributes
{
    public string ExtensionAttribute1 { get; set; }
    public string ExtensionAttribute2 { get; set; }
    public string ExtensionAttribute3 { get; set; }
    public string ExtensionAttribute4 { get; set; }
}

public class Group : DirectoryObject
{
    public DateTimeOffset? CreatedDateTime { get; set; }
}

/// <summary>
/// A person relevant to the signed-in user (/me/people); read with case-sensitive JSON too, hence the names.
/// </summary>
public class Person : Entity
{
    [JsonPropertyName("givenName")] public string GivenName { get; set; }
    [JsonPropertyName("surname")] public string Surname { get; set; }
    [JsonPropertyName("department")] public string Department { get; set; }
    [JsonPropertyName("jobTitle")] public string JobTitle { get; set; }
    [JsonPropertyName("officeLocation")] public string OfficeLocation { get; set; }
    [JsonPropertyName("scoredEmailAddresses")] public IEnumerable<ScoredEmailAddress> ScoredEmailAddresses { get; set; }
    [JsonPropertyName("phones")] public IEnumerable<Phone> Phones { get; set; }
}

public class ScoredEmailAddress
{
    [JsonPropertyName("address")] public string Address { get; set; }
}

public class Phone
{
    [JsonPropertyName("type"), JsonConverter(typeof(JsonStringEnumConverter<PhoneType>))] public PhoneType? Type { get; set; }
    [JsonPropertyName("number")] public string Number { get; set; }
}

/// <summary>
/// Graph's phoneType also has assistant, homeFax, businessFax, otherFax, pager and radio. With only
/// these four, such a value cannot be read in this stub.
/// </summary>
public enum PhoneType
{
    Home,
    Business,
    Mobile,
    Other
}

/// <summary>
/// Graph's Presence carries Availability and Activity; this stub keeps only Id.
/// </summary>
public class Presence : Entity
{
}

public class Event : Entity
{
    public string Subject { get; set; }
    public DateTimeTimeZone Start { get; set; }
}

public class DateTimeTimeZone
{
    public string DateTime { get; set; }
    public string TimeZone { get; set; }
}

public class GraphServiceChatsCollectionResponse
{
}

public class ChatMessage : Entity
{
}

public class ContactFolder : Entity
{
    public IEnumerable<Contact> Contacts { get; set; }
}

public class Contact : Entity
{
}

public class UserActivity : Entity
{
    public string AppActivityId { get; set; }
    public string ActivationUrl { get; set; }
    public string ActivitySourceHost { get; set; }
    public string ContentUrl { get; set; }
    public string FallbackUrl { get; set; }
    public string AppDisplayName { get; set; }
    public string UserTimezone { get; set; }
    public DateTimeOffset? CreatedDateTime { get; set; }
    public DateTimeOffset? LastModifiedDateTime { get; set; }
    public VisualInfo VisualElements { get; set; }
    public UserActivityHistoryItemsCollectionPage HistoryItems { get; set; }
}

public class VisualInfo
{
    public ImageInfo Attribution { get; set; }
    public string Description { get; set; }
    public string BackgroundColor { get; set; }
    public string DisplayText { get; set; }
}

public class ImageInfo
{
    public string IconUrl { get; set; }
    public string AlternateText { get; set; }
    public bool? AddImageQuery { get; set; }
}

public class UserActivityHistoryItemsCollectionPage : CollectionPage<ActivityHistoryItem>
{
}

public class ActivityHistoryItem : Entity
{
    public string UserTimezone { get; set; }
    public DateTimeOffset? StartedDateTime { get; set; }
    public DateTimeOffset? LastActiveDateTime { get; set; }
}

public class Message : Entity
{
    public string Subject { get; set; }
    public ItemBody Body { get; set; }
    public IEnumerable<Recipient> ToRecipients { get; set; }
    public IEnumerable<Recipient> CcRecipients { get; set; }
    public IEnumerable<Recipient> BccRecipients { get; set; }
    public Importance? Importance { get; set; }
    public bool? IsDeliveryReceiptRequested { get; set; }
    public string ConversationId { get; set; }
}

public class ItemBody
{
    public BodyType? ContentType { get; set; }
    public string Content { get; set; }
}

public enum BodyType
{
    Text,
    Html
}

public enum Importance
{
    Low,
    Normal,
    High
}

public class Recipient
{
    public EmailAddress EmailAddress { get; set; }
}

public class EmailAddress
{
    public string Address { get; set; }
}
