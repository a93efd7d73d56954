namespace SharedModels;

/// <summary>
/// Members number from zero in declaration order, so reordering or inserting one changes any value
/// stored or sent as a number.
/// </summary>
public enum TransStatus { Complete, Success, Failed, Reversal, Assigned }
public enum SourceMode { Mobi }
public enum Service { All, Airtime, Utility }
public enum Provider { Safaricom, Airtel, Telkom }
public enum TransactionType { Deposit, Transfer }
public enum GroupBy { Date, Paybill, Provider, Service }
public enum SearchBy { Reference, Ref, AccountNo, MTN_Paybill, Vodafone_Paybill }

// Picker items: each shows an enum member's name.
public class TransactionTypeList { public string Name { get; set; } }
public class ServiceList { public string Name { get; set; } }
public class ProviderList { public string Name { get; set; } }
public class TransStatusTypeList { public string Name { get; set; } }
public class GroupByList { public string Name { get; set; } }
public class SearchByList { public string Name { get; set; } }
