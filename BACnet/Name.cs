/*
 * Turns BACnet enumeration numbers into their standard hyphenated text. Most tables are fixed
 * arrays indexed directly by the numeric value, so a value past the end of a table has no text,
 * and indexing with it throws IndexOutOfRangeException. BACNET_SERVICES_SUPPORTED and
 * BACNET_STATUS_FLAGS are indexed by bit position instead. Engineering units are two parallel
 * arrays in grouped order, so a unit value must first be found in BACnetUnitId. Property names are
 * not written out; PropertyNames builds them from BACNET_PROPERTY_ID when the static fields are
 * initialized, so they follow that enum.
 */
using System;

namespace BACnet
{
    /// <summary>
    /// Text of the BACnet enumerations, each table indexed by the standard value. Inside a Form it
    /// is written BACnet.Name, since Control.Name hides it.
    /// </summary>
    public class Name
    {
        /// <summary>BACnetObjectType, 0 to 59.</summary>
        public static string[] BACNET_OBJECT_TYPE = new string[] {
            "analog-input", "analog-output", "analog-value", "binary-input", "binary-output",
            "binary-value", "calendar", "command", "device", "event-enrollment", "file", "group",
            "loop", "multi-state-input", "multi-state-output", "notification-class", "program",
            "schedule", "averaging", "multi-state-value", "trend-log", "life-safety-point",
            "life-safety-zone", "accumulator", "pulse-converter", "event-log", "global-group",
            "trend-log-multiple", "load-control", "structured-view", "access-door", "timer",
            "access-credential", "access-point", "access-rights", "access-user", "access-zone",
            "credential-data-input", "network-security", "bitstring-value",
            "characterstring-value", "date-pattern-value", "date-value", "datetime-pattern-value",
            "datetime-value", "integer-value", "large-analog-value", "octetstring-value",
            "positive-integer-value", "time-pattern-value", "time-value", "notification-forwarder",
            "alert-enrollment", "channel", "lighting-output", "binary-lighting-output",
            "network-port", "elevator-group", "escalator", "lift" };

        /// <summary>
        /// BACnetPropertyIdentifier, up to the highest property the tools use; a property id
        /// without a name of its own reads as its number.
        /// </summary>
        public static string[] BACNET_PROPERTY_ID = PropertyNames();

        /// <summary>BACnetServicesSupported bits, 0 to 40.</summary>
        public static string[] BACNET_SERVICES_SUPPORTED = new string[] {
            "acknowledge-alarm", "confirmed-COV-notification", "confirmed-event-notification",
            "get-alarm-summary", "get-enrollment-summary", "subscribe-COV", "atomic-read-file",
            "atomic-write-file", "add-list-element", "remove-list-element", "create-object",
            "delete-object", "read-property", "read-property-conditional",
            "read-property-multiple", "write-property", "write-property-multiple",
            "device-communication-control", "confirmed-private-transfer", "confirmed-text-message",
            "reinitialize-device", "vt-open", "vt-close", "vt-data", "authenticate", "request-key",
            "i-am", "i-have", "unconfirmed-COV-notification", "unconfirmed-event-notification",
            "unconfirmed-private-transfer", "unconfirmed-text-message", "time-synchronization",
            "who-has", "who-is", "read-range", "utc-time-synchronization", "life-safety-operation",
            "subscribe-COV-property", "get-event-information", "write-group" };

        /// <summary>BACnetErrorClass.</summary>
        public static string[] BACNET_ERROR_CLASS = new string[] {
            "device", "object", "property", "resources", "security", "services", "vt",
            "communication" };

        /// <summary>BACnetErrorCode, 0 to 136.</summary>
        public static string[] BACNET_ERROR_CODE = new string[] {
            "other", "authentication-failed", "configuration-in-progress", "device-busy",
            "dynamic-creation-not-supported", "file-access-denied", "incompatible-security-levels",
            "inconsistent-parameters", "inconsistent-selection-criterion", "invalid-data-type",
            "invalid-file-access-method", "invalid-file-start-position", "invalid-operator-name",
            "invalid-parameter-data-type", "invalid-time-stamp", "key-generation-error",
            "missing-required-parameter", "no-objects-of-specified-type", "no-space-for-object",
            "no-space-to-add-list-element", "no-space-to-write-property",
            "no-vt-sessions-available", "property-is-not-a-list", "object-deletion-not-permitted",
            "object-identifier-already-exists", "operational-problem", "password-failure",
            "read-access-denied", "security-not-supported", "service-request-denied", "timeout",
            "unknown-object", "unknown-property", "reserved", "unknown-vt-class",
            "unknown-vt-session", "unsupported-object-type", "value-out-of-range",
            "vt-session-already-closed", "vt-session-termination-failure", "write-access-denied",
            "character-set-not-supported", "invalid-array-index", "cov-subscription-failed",
            "not-cov-property", "optional-functionality-not-supported",
            "invalid-configuration-data", "datatype-not-supported", "duplicate-name",
            "duplicate-object-id", "property-is-not-an-array", "abort-buffer-overflow",
            "abort-invalid-apdu-in-this-state", "abort-preempted-by-higher-priority-task",
            "abort-segmentation-not-supported", "abort-proprietary", "abort-other", "invalid-tag",
            "network-down", "reject-buffer-overflow", "reject-inconsistent-parameters",
            "reject-invalid-parameter-data-type", "reject-invalid-tag",
            "reject-missing-required-parameter", "reject-parameter-out-of-range",
            "reject-too-many-arguments", "reject-undefined-enumeration",
            "reject-unrecognized-service", "reject-proprietary", "reject-other", "unknown-device",
            "unknown-route", "value-not-initialized", "invalid-event-state", "no-alarm-configured",
            "log-buffer-full", "logged-value-purged", "no-property-specified",
            "not-configured-for-triggered-logging", "unknown-subscription",
            "parameter-out-of-range", "list-element-not-found", "busy", "communication-disabled",
            "success", "access-denied", "bad-destination-address", "bad-destination-device-id",
            "bad-signature", "bad-source-address", "bad-timestamp", "cannot-use-key",
            "cannot-verify-message-id", "correct-key-revision", "destination-device-id-required",
            "duplicate-message", "encryption-not-configured", "encryption-required",
            "incorrect-key", "invalid-key-data", "key-update-in-progress", "malformed-message",
            "not-key-server", "security-not-configured", "source-security-required",
            "too-many-keys", "unknown-authentication-type", "unknown-key", "unknown-key-revision",
            "unknown-source-message", "not-router-to-dnet", "router-busy",
            "unknown-network-message", "message-too-long", "security-error", "addressing-error",
            "write-bdt-failed", "read-bdt-failed", "register-foreign-device-failed",
            "read-fdt-failed", "delete-fdt-entry-failed", "distribute-broadcast-failed",
            "unknown-file-size", "abort-apdu-too-long", "abort-application-exceeded-reply-time",
            "abort-out-of-resources", "abort-tsm-timeout", "abort-window-size-out-of-range",
            "file-full", "inconsistent-configuration", "inconsistent-object-type",
            "internal-error", "not-configured", "out-of-memory", "value-too-long",
            "abort-insufficient-security", "abort-security-error" };

        /// <summary>BACnetAbortReason.</summary>
        public static string[] BACNET_ABORT_REASON = new string[] {
            "other", "buffer-overflow", "invalid-apdu-in-this-state",
            "preempted-by-higher-priority-task", "segmentation-not-supported", "security-error",
            "insufficient-security", "window-size-out-of-range", "application-exceeded-reply-time",
            "out-of-resources", "tsm-timeout", "apdu-too-long" };

        /// <summary>BACnetRejectReason.</summary>
        public static string[] BACNET_REJECT_REASON = new string[] {
            "other", "buffer-overflow", "inconsistent-parameters", "invalid-parameter-data-type",
            "invalid-tag", "missing-required-parameter", "parameter-out-of-range",
            "too-many-arguments", "undefined-enumeration", "unrecognized-service" };

        /// <summary>BACnetStatusFlags, bit 0 first.</summary>
        public static string[] BACNET_STATUS_FLAGS = new string[] {
            "in-alarm", "fault", "overridden", "out-of-service" };

        /// <summary>BACnetEventState.</summary>
        public static string[] BACNET_EVENT_STATE = new string[] {
            "normal", "fault", "offnormal", "high-limit", "low-limit", "life-safety-alarm" };

        /// <summary>BACnetReliability.</summary>
        public static string[] BACNET_RELIABILITY = new string[] {
            "no-fault-detected", "no-sensor", "over-range", "under-range", "open-loop",
            "shorted-loop", "no-output", "unreliable-other", "process-error", "multi-state-fault",
            "configuration-error", "reserved", "communication-failure", "member-fault",
            "monitored-object-fault", "tripped" };

        /// <summary>
        /// BACnetEngineeringUnits grouped by kind of quantity: BACnetUnitId[i] is the value whose
        /// text is BACNET_ENGINEERING_UNITS[i].
        /// </summary>
        public static ushort[] BACnetUnitId = new ushort[] {
            0, 116, 1, 115, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 2, 3, 167, 168, 169,
            170, 171, 4, 172, 145, 122, 123, 173, 174, 175, 5, 124, 6, 7, 8, 9, 10, 11, 12, 13,
            176, 177, 14, 15, 178, 16, 17, 125, 126, 18, 19, 146, 20, 147, 148, 21, 22, 23, 149,
            150, 24, 117, 127, 151, 152, 128, 153, 25, 26, 27, 129, 130, 131, 28, 29, 30, 118, 31,
            32, 33, 179, 180, 34, 35, 36, 37, 38, 39, 40, 41, 154, 155, 42, 43, 44, 119, 45, 46,
            156, 132, 47, 48, 49, 50, 157, 51, 52, 53, 133, 54, 134, 55, 56, 57, 58, 59, 60, 61,
            62, 63, 181, 182, 64, 65, 66, 120, 121, 67, 68, 69, 70, 71, 72, 73, 158, 159, 160, 161,
            162, 74, 163, 164, 75, 76, 77, 78, 79, 80, 81, 82, 83, 142, 84, 85, 165, 135, 86, 87,
            88, 136, 89, 90, 91, 92, 93, 94, 183, 186, 137, 138, 139, 140, 95, 187, 188, 96, 97,
            98, 143, 144, 99, 100, 101, 102, 103, 184, 104, 185, 189, 141, 166 };

        /// <summary>
        /// The order of this table follows BACnetUnitId, not the unit values, so indexing it
        /// directly with a unit value gives the text of some other unit. To turn a unit value into
        /// text, find the value's position in BACnetUnitId, for example with Array.IndexOf, and
        /// read the same position here. A value absent from BACnetUnitId gives -1 there and has no
        /// text. An entry added here must be added at the same position in BACnetUnitId, or every
        /// later pair goes out of step.
        /// </summary>
        public static string[] BACNET_ENGINEERING_UNITS = new string[] {
            "square-meters", "square-centimeters", "square-feet", "square-inches", "currency1",
            "currency2", "currency3", "currency4", "currency5", "currency6", "currency7",
            "currency8", "currency9", "currency10", "milliamperes", "amperes", "amperes-per-meter",
            "amperes-per-square-meter", "ampere-square-meters", "farads", "henrys", "ohms",
            "ohm-meters", "milliohms", "kilohms", "megohms", "siemens", "siemens-per-meter",
            "teslas", "volts", "millivolts", "kilovolts", "megavolts", "volt-amperes",
            "kilovolt-amperes", "megavolt-amperes", "volt-amperes-reactive",
            "kilovolt-amperes-reactive", "megavolt-amperes-reactive", "volts-per-degree-Kelvin",
            "volts-per-meter", "degrees-phase", "power-factor", "webers", "joules", "kilojoules",
            "kilojoules-per-kilogram", "megajoules", "watt-hours", "kilowatt-hours",
            "megawatt-hours", "btus", "kilo-btus", "mega-btus", "therms", "ton-hours",
            "joules-per-kilogram-dry-air", "kilojoules-per-kilogram-dry-air",
            "megajoules-per-kilogram-dry-air", "btus-per-pound-dry-air", "btus-per-pound",
            "joules-per-degree-Kelvin", "kilojoules-per-degree-Kelvin",
            "megajoules-per-degree-Kelvin", "joules-per-kilogram-degree-Kelvin", "newton",
            "cycles-per-hour", "cycles-per-minute", "hertz", "kilohertz", "megahertz", "per-hour",
            "grams-of-water-per-kilogram-dry-air", "percent-relative-humidity", "millimeters",
            "centimeters", "meters", "inches", "feet", "candelas", "candelas-per-square-meter",
            "watts-per-square-foot", "watts-per-square-meter", "lumens", "luxes", "foot-candles",
            "kilograms", "pounds-mass", "tons", "grams-per-second", "grams-per-minute",
            "kilograms-per-second", "kilograms-per-minute", "kilograms-per-hour",
            "pounds-mass-per-second", "pounds-mass-per-minute", "pounds-mass-per-hour",
            "tons-per-hour", "milliwatts", "watts", "kilowatts", "megawatts", "btus-per-hour",
            "kilo-btus-per-hour", "horsepower", "tons-refrigeration", "pascals", "hectopascals",
            "kilopascals", "millibars", "bars", "pounds-force-per-square-inch",
            "centimeters-of-water", "inches-of-water", "millimeters-of-mercury",
            "centimeters-of-mercury", "inches-of-mercury", "degrees-Celsius", "degrees-Kelvin",
            "degrees-Kelvin-per-hour", "degrees-Kelvin-per-minute", "degrees-Fahrenheit",
            "degree-days-Celsius", "degree-days-Fahrenheit", "delta-degrees-Fahrenheit",
            "delta-degrees-Kelvin", "years", "months", "weeks", "days", "hours", "minutes",
            "seconds", "hundredths-seconds", "milliseconds", "newton-meters",
            "millimeters-per-second", "millimeters-per-minute", "meters-per-second",
            "meters-per-minute", "meters-per-hour", "kilometers-per-hour", "feet-per-second",
            "feet-per-minute", "miles-per-hour", "cubic-feet", "cubic-meters", "imperial-gallons",
            "liters", "us-gallons", "cubic-feet-per-second", "cubic-feet-per-minute",
            "cubic-meters-per-second", "cubic-meters-per-minute", "cubic-meters-per-hour",
            "imperial-gallons-per-minute", "liters-per-second", "liters-per-minute",
            "liters-per-hour", "us-gallons-per-minute", "degrees-angular",
            "degrees-Celsius-per-hour", "degrees-Celsius-per-minute",
            "degrees-Fahrenheit-per-hour", "degrees-Fahrenheit-per-minute", "joule-seconds",
            "kilograms-per-cubic-meter", "kilowatt-hours-per-square-meter",
            "kilowatt-hours-per-square-foot", "megajoules-per-square-meter",
            "megajoules-per-square-foot", "no-units", "newton-seconds", "newtons-per-meter",
            "parts-per-million", "parts-per-billion", "percent", "percent-obscuration-per-foot",
            "percent-obscuration-per-meter", "percent-per-second", "per-minute", "per-second",
            "psi-per-degree-Fahrenheit", "radians", "radians-per-second", "revolutions-per-minute",
            "square-meters-per-Newton", "watts-per-meter-per-degree-Kelvin",
            "watts-per-square-meter-degree-Kelvin", "meters-per-second-per-second" };

        /// <summary>
        /// Builds the property-name table with one slot for each id from 0 to the highest member of
        /// the BACNET_PROPERTY_ID enum. Every slot first gets its decimal number. Then each member
        /// overwrites its own slot with its name, lower-cased and hyphenated. The result is that
        /// ids the tools know read as text, while any other id still shows as a number and never
        /// indexes past the end as long as it is not above the highest member. It uses no other
        /// static field of Name, so the order of the static initializers does not affect it.
        /// </summary>
        static string[] PropertyNames()
        {
            // The global:: qualifier is needed because, inside Name, the plain name
            // BACNET_PROPERTY_ID means the string[] field, not the enum. Enum.GetValues returns
            // the members sorted by value, so the last element is the highest id.
            Array ids = Enum.GetValues(typeof(global::BACnet.BACNET_PROPERTY_ID));
            // The highest member is 521, so the array has 522 slots, indexes 0 to 521. The
            // proprietary ids force this length even though most slots below 512 have no name.
            string[] names = new string[(int)ids.GetValue(ids.Length - 1) + 1];
            // Number text for every slot: names[0] is "0" and names[500] is "500". The loop below
            // then replaces the named slots. Substring(15) drops the 15 characters of
            // "BACNET_PROP_ID_", so BACNET_PROP_ID_VALUE_4_RANGE_BELOW_500 becomes
            // value-4-range-below-500 at index 517. A member without that prefix would be cut
            // wrongly.
            for (int i = 0; i < names.Length; i++)
                names[i] = i.ToString();
            // BACNET_PROP_ID_PRESENT_VALUE reads as present-value.
            foreach (global::BACnet.BACNET_PROPERTY_ID id in ids)
                names[(int)id] = id.ToString().Substring(15).ToLower().Replace('_', '-');
            // Renaming a member of the enum changes the text shown for that property, because the
            // names come from the member names and not from a fixed list.
            return names;
        }
    }
}
