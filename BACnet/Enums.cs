/*
 * Numeric codes shared by the protocol code and the tools. Object types, property ids, service
 * bits and program requests carry their standard numbers, so each can be cast to a raw number for
 * a request or used as an index into the text tables of Name. BACNET_PDU_TYPE is compared with the
 * first byte of a reply. BACNET_COMMUNICATE only tags what an invoke ID was sent for, and its
 * values are just its order.
 */
namespace BACnet
{
    /// <summary>BACnetObjectType, standard numbering.</summary>
    public enum BACNET_OBJECT_TYPE
    {
        /// <summary>
        /// Standard values, so a cast gives the index into Name.BACNET_OBJECT_TYPE: OBJECT_PROGRAM
        /// is 16, which reads program, and OBJECT_BITSTRING_VALUE is 39, which reads
        /// bitstring-value.
        /// </summary>
        OBJECT_ANALOG_INPUT = 0,
        OBJECT_ANALOG_OUTPUT = 1,
        OBJECT_ANALOG_VALUE = 2,
        OBJECT_BINARY_INPUT = 3,
        OBJECT_BINARY_OUTPUT = 4,
        OBJECT_BINARY_VALUE = 5,
        OBJECT_DEVICE = 8,
        OBJECT_PROGRAM = 16,
        OBJECT_MULTI_STATE_VALUE = 19,
        OBJECT_BITSTRING_VALUE = 39,
        OBJECT_DATE_VALUE = 42,
        OBJECT_INTEGER_VALUE = 45,
        OBJECT_TIME_VALUE = 50
    }

    /// <summary>
    /// BACnetPropertyIdentifier: the standard properties the tools read and write, and the
    /// controller's own (proprietary, from 512 on).
    /// </summary>
    public enum BACNET_PROPERTY_ID
    {
        /// <summary>
        /// Name.PropertyNames builds the text of each member from its name, so every member must
        /// keep the BACNET_PROP_ID_ prefix.
        /// </summary>
        BACNET_PROP_ID_ACTIVE_TEXT = 4,
        BACNET_PROP_ID_ALL = 8,
        BACNET_PROP_ID_APPLICATION_SOFTWARE_VERSION = 12,
        BACNET_PROP_ID_DESCRIPTION = 28,
        BACNET_PROP_ID_DEVICE_TYPE = 31,
        BACNET_PROP_ID_EVENT_STATE = 36,
        BACNET_PROP_ID_FIRMWARE_REVISION = 44,
        BACNET_PROP_ID_INACTIVE_TEXT = 46,
        BACNET_PROP_ID_MAX_APDU_LENGTH_ACCEPTED = 62,
        BACNET_PROP_ID_MODEL_NAME = 70,
        BACNET_PROP_ID_OBJECT_IDENTIFIER = 75,
        BACNET_PROP_ID_OBJECT_LIST = 76,
        BACNET_PROP_ID_OBJECT_NAME = 77,
        BACNET_PROP_ID_OBJECT_TYPE = 79,
        BACNET_PROP_ID_OUT_OF_SERVICE = 81,
        BACNET_PROP_ID_POLARITY = 84,
        BACNET_PROP_ID_PRESENT_VALUE = 85,
        BACNET_PROP_ID_PROGRAM_CHANGE = 90,
        BACNET_PROP_ID_PROGRAM_STATE = 92,
        BACNET_PROP_ID_RELIABILITY = 103,
        BACNET_PROP_ID_SEGMENTATION_SUPPORTED = 107,
        BACNET_PROP_ID_STATUS_FLAGS = 111,
        BACNET_PROP_ID_SYSTEM_STATUS = 112,
        BACNET_PROP_ID_UNITS = 117,
        BACNET_PROP_ID_VENDOR_IDENTIFIER = 120,
        BACNET_PROP_ID_VENDOR_NAME = 121,
        BACNET_PROP_ID_MAX_SEGMENTS_ACCEPTED = 167,
        // The controller's own properties.
        BACNET_PROP_ID_PROGRAM_CODE = 512,
        /// <summary>
        /// PropertyNames sizes its table by the highest member, so a member appended above 521
        /// grows that table.
        /// </summary>
        BACNET_PROP_ID_PROGRAM_NET_OBJECTS = 513,
        BACNET_PROP_ID_PROGRAM_SOURCE = 514,
        BACNET_PROP_ID_EXTENDED_TYPE = 515,
        BACNET_PROP_ID_PRESENT_RESISTANCE = 516,
        BACNET_PROP_ID_VALUE_4_RANGE_BELOW_500 = 517,
        BACNET_PROP_ID_VALUE_4_RANGE_500_1500 = 518,
        BACNET_PROP_ID_VALUE_4_RANGE_1500_2500 = 519,
        BACNET_PROP_ID_VALUE_4_RANGE_2500_3500 = 520,
        BACNET_PROP_ID_VALUE_4_RANGE_ABOVE_3500 = 521
    }

    /// <summary>Bit positions of BACnetServicesSupported.</summary>
    public enum BACNET_SERVICES_SUPPORTED
    {
        /// <summary>
        /// Each value is a bit index, and the same index into Name.BACNET_SERVICES_SUPPORTED gives
        /// its text: 20 reads reinitialize-device and 32 reads time-synchronization.
        /// </summary>
        CREATE_OBJECT = 10,
        DELETE_OBJECT = 11,
        DEVICE_COMMUNICATION_CONTROL = 17,
        DEVICE_REINITIALIZE = 20,
        TIME_SYNCHRONIZATION = 32
    }

    /// <summary>Kind of a reply APDU: the PDU type in the high nibble of its first byte (0 = none).</summary>
    public enum BACNET_PDU_TYPE
    {
        /// <summary>
        /// Only the high nibble counts, so a first byte of 0x32 masked with 0xF0 gives 0x30, a
        /// COMPLEX_ACK.
        /// </summary>
        SIMPLE_ACK = 0x20,
        COMPLEX_ACK = 0x30,
        SEGMENT_ACK = 0x40,
        ERROR = 0x50,
        REJECT = 0x60,
        ABORT = 0x70
    }

    /// <summary>The request an invoke ID was sent with, which tells what its reply answers.</summary>
    public enum BACNET_COMMUNICATE
    {
        NONE = 0,
        /// <summary>
        /// Only NONE has an explicit value; the rest count up from 1 in the order listed, so
        /// inserting a member renumbers every member after it.
        /// </summary>
        READ_DEVICE_ACK,
        READ_DEVICE_REQUEST,
        READ_OBJECT_LIST_ACK,
        READ_OBJECT_ACK,
        READ_OBJECT_REQUEST,
        READ_PROGRAM_SOURCE_ACK,
        WRITE_DEVICE_ACK,
        WRITE_OBJECT_ACK,
        WRITE_PROGRAM_ACK,
        COMMUNICATION_CONTROL_ACK,
        DEVICE_REINITIALIZE_ACK,
        CREATE_OBJECT_ACK,
        DELETE_OBJECT_ACK
    }

    /// <summary>BACnetProgramRequest, written to Program_Change.</summary>
    public enum PROGRAM_REQUEST
    {
        READY = 0,
        LOAD = 1,
        RUN = 2,
        HALT = 3,
        RESTART = 4,
        UNLOAD = 5
    }
}
