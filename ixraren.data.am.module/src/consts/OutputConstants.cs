/*
 * Holds table and column names as string constants, one nested static class per table or column
 * group. Changing a value renames that table or column for every reader of the constant. Entity
 * classes pair TABLE_NAME with their columns, and most of them have id, serial_id, name and
 * created_at/updated_at. Link classes name a join table and its two key columns. Per-entity
 * property and schema classes give only a table name, plus an owner key column for property
 * tables. The shared column names sit in PropertyConstants and PropertySchemaConstants, which have
 * no TABLE_NAME. Nothing is computed here.
 */
namespace ixraren.data.am.module.consts;

/// <summary>
/// Has no members of its own; every name is reached through a nested class.
/// </summary>
public static class OutputConstants
{
    /// <summary>
    /// Besides the usual id, serial_id and timestamps, an access point row names timezone_id,
    /// access_level_id and unit_uid; the first two match the key column names used for timezones
    /// and access levels elsewhere here.
    /// </summary>
    public static class AccessPointConstants
    {
        public const string TABLE_NAME = "access_points";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string TIMEZONE_ID = "timezone_id";
        public const string ACCESS_LEVEL_ID = "access_level_id";
        public const string UNIT_UID = "unit_uid";
        /// <summary>
        /// extended_params is spelled the same in six classes: access points, departments, levels,
        /// people, timezones and vehicles.
        /// </summary>
        public const string EXTENDED_PARAMS = "extended_params";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// Only the table and its owner key column are given; the other property column names are in
    /// PropertyConstants.
    /// </summary>
    public static class AccessPointPropertyConstants
    {
        public const string TABLE_NAME = "access_point_properties";
        public const string ACCESS_POINT_ID = "access_point_id";
    }

    /// <summary>
    /// Names a table only; schema column names are listed once, in PropertySchemaConstants, which
    /// itself has no table name.
    /// </summary>
    public static class AccessPointPropertySchemaConstants
    {
        public const string TABLE_NAME = "access_point_property_schemas";
    }

    /// <summary>
    /// Join table with two key columns, biometric_id and access_level_id; the table name uses the
    /// plural biometrics_ prefix.
    /// </summary>
    public static class BiometricLevelConstants
    {
        public const string TABLE_NAME = "biometrics_access_levels";
        public const string BIOMETRIC_ID = "biometric_id";
        public const string ACCESS_LEVEL_ID = "access_level_id";
    }

    /// <summary>
    /// The constant names here drop the biometric_ prefix of their values: DRIVER_ID is
    /// biometric_driver, CONSTRAINT is biometric_constraints and INDEX is biometric_index, so
    /// search by value when tracing a column.
    /// </summary>
    public static class BiometricsConstants
    {
        public const string TABLE_NAME = "biometrics";
        public const string NAME = "name";
        public const string DRIVER_ID = "biometric_driver";
        public const string CONSTRAINT = "biometric_constraints";
        public const string INDEX = "biometric_index";
        public const string BLOCKED = "blocked";
        /// <summary>
        /// Biometrics, identifiers and people all carry begin_time, expired_time, blocked,
        /// anti_pass_back and inherit_access_levels; only here is anti_pass_back named
        /// ANTI_PASS_BACK, while the other two classes call it APB.
        /// </summary>
        public const string ANTI_PASS_BACK = "anti_pass_back";
        public const string BEGIN_TIME = "begin_time";
        public const string INHERIT = "inherit_access_levels";
        public const string EXPIRED_TIME = "expired_time";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
        public const string ID = "id";
        public const string BLOB = "blob";
        public const string PERSON_ID = "person_id";
        public const string SERIAL_ID = "serial_id";
    }

    /// <summary>
    /// A department row has both id and a department_id column. Like people, it also has
    /// who_created and who_changed, and no other class here has those two.
    /// </summary>
    public static class DepartmentConstants
    {
        public const string TABLE_NAME = "departments";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string EXTENDED_PARAMS = "extended_params";
        public const string DEPARTMENT_ID = "department_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
        public const string WHO_CREATED = "who_created";
        public const string WHO_CHANGED = "who_changed";
    }
    
    /// <summary>
    /// Join table linking department_id to access_level_id.
    /// </summary>
    public static class DepartmentLevelConstants
    {
        public const string TABLE_NAME = "department_access_levels";
        public const string DEPARTMENT_ID = "department_id";
        public const string ACCESS_LEVEL_ID = "access_level_id";
    }

    /// <summary>
    /// Owner key department_id; the other property columns are in PropertyConstants.
    /// </summary>
    public static class DepartmentPropertyConstants
    {
        public const string TABLE_NAME = "department_properties";
        public const string DEPARTMENT_ID = "department_id";
    }

    public static class DepartmentPropertySchemaConstants
    {
        public const string TABLE_NAME = "department_property_schemas";
    }
    
    /// <summary>
    /// Change record with old_one, new_one, change_type and tr_hash; TRANSACTION_HASH is the
    /// constant for tr_hash. It has created_at but no updated_at or serial_id.
    /// </summary>
    public static class DynamicChangesConstants
    {
        public const string TABLE_NAME = "dynamic_changes";
        public const string ID = "id";
        public const string OLD_ONE = "old_one";
        public const string NEW_ONE = "new_one";
        public const string CHANGE_TYPE = "change_type";
        public const string TRANSACTION_HASH = "tr_hash";
        public const string CREATED_AT = "created_at";
    }

   /// <summary>
   /// Holds two table names: identifiers, and the join table identifiers_access_levels under
   /// TABLE_LEVEL_NAME, rather than a separate level class as biometrics, departments and people
   /// have.
   /// </summary>
   public static class IdentifierConstants
    {
        public const string TABLE_NAME = "identifiers";
        /// <summary>
        /// Despite the TABLE_ prefix, the value identifier_id is a column name, the same string as
        /// IdentifierPropertyConstants.IDENTIFIER_ID.
        /// </summary>
        public const string TABLE_NAME_LINK = "identifier_id";

        public const string TABLE_LEVEL_NAME = "identifiers_access_levels";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        /// <summary>
        /// code also appears in pin_codes; size appears only here.
        /// </summary>
        public const string CODE = "code";
        public const string SIZE = "size";
        public const string BEGIN_TIME = "begin_time";
        public const string EXPIRED_TIME = "expired_time";
        public const string BLOCKED = "blocked";
        public const string APB = "anti_pass_back";
        public const string INHERIT = "inherit_access_levels";
        public const string TYPE = "type";
        public const string PERSON_ID = "person_id";
        public const string CREATED_AT = "created_at";

        public const string UPDATED_AT = "updated_at";
    }

    public static class IdentifierPropertyConstants
    {
        public const string TABLE_NAME = "identifier_properties";
        public const string IDENTIFIER_ID = "identifier_id";
    }

    public static class IdentifierPropertySchemaConstants
    {
        public const string TABLE_NAME = "identifier_property_schemas";
    }
    
    /// <summary>
    /// The class is named Level, but its table is access_levels and the key column other classes
    /// use for it is access_level_id.
    /// </summary>
    public static class LevelConstants
    {
        public const string TABLE_NAME = "access_levels";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string EXTENDED_PARAMS = "extended_params";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// The table is level_properties, yet the owner key is access_level_id, not level_id.
    /// </summary>
    public static class LevelPropertyConstants
    {
        public const string TABLE_NAME = "level_properties";
        public const string ACCESS_LEVEL_ID = "access_level_id";
    }

    public static class LevelPropertySchemaConstants
    {
        public const string TABLE_NAME = "level_property_schemas";
    }

    /// <summary>
    /// Passage record with two region columns, region_pass_in_id and region_pass_out_id, plus
    /// access_point_id and passage_time; created_at is its only other timestamp.
    /// </summary>
    public static class PassageLogConstants
    {
        public const string TABLE_NAME = "passage_logs";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string PERSON_ID = "person_id";
        public const string REGION_PASS_IN_ID = "region_pass_in_id";
        public const string REGION_PASS_OUT_ID = "region_pass_out_id";
        public const string ACCESS_POINT_ID = "access_point_id";
        public const string PASSAGE_TIME = "passage_time";
        public const string CREATED_AT = "created_at";
    }

    /// <summary>
    /// Table people, the largest column set here: name parts, contact fields, document, comment,
    /// department_id, the timing and blocking columns, who_created/who_changed, personnel_number
    /// and external_id.
    /// </summary>
    public static class PersonConstants
    {
        public const string TABLE_NAME = "people";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string SURNAME = "surname";
        public const string ADDRESS = "address";
        public const string TYPE= "type";
        public const string PHONE_NUMBER = "phone_number";
        public const string EMAIL = "email";
        public const string EXTENDED_PARAMS = "extended_params";
        public const string PATRONYMIC = "patronymic";
        public const string DEPARTMENT_ID = "department_id";
        public const string BEGIN_TIME = "begin_time";
        public const string EXPIRED_TIME = "expired_time";
        public const string BLOCKED = "blocked";
        public const string APB = "anti_pass_back";
        public const string DOCUMENT = "document";
        public const string COMMENT = "comment";
        public const string INHERIT = "inherit_access_levels";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
        public const string WHO_CREATED = "who_created";
        public const string WHO_CHANGED = "who_changed";
        public const string PERSONNEL_NUMBER = "personnel_number";
        public const string EXTERNAL_ID = "external_id";
    }

    /// <summary>
    /// Join table people_access_levels with person_id and access_level_id.
    /// </summary>
    public static class PersonLevelConstants
    {
        public const string TABLE_NAME = "people_access_levels";
        public const string PERSON_ID = "person_id";
        public const string ACCESS_LEVEL_ID = "access_level_id";
    }

    /// <summary>
    /// Owner key person_id; the other property columns are in PropertyConstants.
    /// </summary>
    public static class PersonPropertyConstants
    {
        public const string TABLE_NAME = "person_properties";
        public const string PERSON_ID = "person_id";
    }

    public static class PersonPropertySchemaConstants
    {
        public const string TABLE_NAME = "person_property_schemas";
    }
    
    /// <summary>
    /// A photo row has its own thumbnail column, while thumbnails is also a separate table with
    /// photo_id and person_id.
    /// </summary>
    public static class PhotoConstants
    {
        public const string TABLE_NAME = "photos";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string BLOB = "blob";
        public const string THUMBNAIL = "thumbnail";
        public const string PERSON_ID = "person_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
    
    /// <summary>
    /// PIN code row: code and name tied to person_id.
    /// </summary>
    public static class PinCodeConstants
    {
        public const string TABLE_NAME = "pin_codes";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string CODE = "code";
        public const string PERSON_ID = "person_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
    
    /// <summary>
    /// Only id, serial_id and friendly_name; no timestamps.
    /// </summary>
    public static class PropertyCategoryConstants
    {
        public const string TABLE_NAME = "property_categories";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string FRIENDLY_NAME = "friendly_name";
    }
    
    /// <summary>
    /// There is no TABLE_NAME here. These column names sit next to the per-entity property classes,
    /// each of which gives only a table and an owner key. readonly and internal also appear in
    /// PropertySchemaConstants.
    /// </summary>
    public static class PropertyConstants
    {
        public const string ID = "id";
        public const string PROPERTY_SCHEMA_ID = "property_schema_id";
        public const string VALUE = "value";
        public const string READONLY = "readonly";
        public const string INTERNAL = "internal";
        public const string WHO_IS = "who_is";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
    
    /// <summary>
    /// Just id and name, with no serial_id or timestamps.
    /// </summary>
    public static class PropertyEntryTypeConstants
    {
        public const string TABLE_NAME = "property_entry_types";
        public const string ID = "id";
        public const string NAME = "name";
    }
    
    /// <summary>
    /// Also has no TABLE_NAME; each XxxPropertySchemaConstants class names only a table. Values
    /// such as property_category_id and property_constraint appear nowhere else here.
    /// </summary>
    public static class PropertySchemaConstants
    {
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string PROPERTY_ID = "property_id";
        public const string FRIENDLY_NAME = "friendly_name";
        public const string DESCRIPTION = "description";
        public const string VALUE_TYPE = "value_type";
        public const string DEFAULT_VALUE = "default_value";
        public const string READONLY = "readonly";
        public const string INTERNAL = "internal";
        public const string PROPERTY_CONSTRAINT = "property_constraint";
        public const string PROPERTY_CATEGORY_ID = "property_category_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// Region row with a description and parent_id; no other class here has parent_id.
    /// </summary>
    public static class RegionConstants
    {
        public const string TABLE_NAME = "regions";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string DESCRIPTION = "description";
        public const string PARENT_ID = "parent_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// Links person_id, region_id and access_point_id with a passage_time. Unlike passage_logs, it
    /// has its own id but no serial_id, and a single region column.
    /// </summary>
    public static class RegionPersonLinkConstants
    {
        public const string TABLE_NAME = "region_person_links";
        public const string ID = "id";
        public const string PERSON_ID = "person_id";
        public const string REGION_ID = "region_id";
        public const string ACCESS_POINT_ID = "access_point_id";
        public const string PASSAGE_TIME = "passage_time";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// Thumbnail row tied to both person_id and photo_id.
    /// </summary>
    public static class ThumbnailConstants
    {
        public const string TABLE_NAME = "thumbnails";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string THUMBNAIL = "thumbnail";
        public const string PERSON_ID = "person_id";
        public const string PHOTO_ID = "photo_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// The timezone row has the same columns as access levels: id, serial_id, name, extended_params
    /// and timestamps.
    /// </summary>
    public static class TimezoneConstants
    {
        public const string TABLE_NAME = "timezones";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string EXTENDED_PARAMS = "extended_params";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }

    /// <summary>
    /// Interval under timezone_id with started_at/ended_at and a daily_mask. The shiftwork interval
    /// class below has the same columns, with period in place of daily_mask.
    /// </summary>
    public static class TimezoneIntervalConstants
    {
        public const string TABLE_NAME = "timezone_intervals";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string DAILY_MASK = "daily_mask";
        public const string TIMEZONE_ID = "timezone_id";
        public const string STARTED_AT = "started_at";
        public const string ENDED_AT = "ended_at";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
    
    /// <summary>
    /// Owner key timezone_interval_id for the interval property table.
    /// </summary>
    public static class TimezoneIntervalPropertyConstants
    {
        public const string TABLE_NAME = "timezone_interval_properties";
        public const string TIMEZONE_INTERVAL_ID = "timezone_interval_id";
    }
    
    public static class TimezoneIntervalPropertySchemaConstants
    {
        public const string TABLE_NAME = "timezone_interval_property_schemas";
    }

    /// <summary>
    /// Owner key timezone_id, the same column name that access_points uses.
    /// </summary>
    public static class TimezonePropertyConstants
    {
        public const string TABLE_NAME = "timezone_properties";
        public const string TIMEZONE_ID = "timezone_id";
    }

    public static class TimezonePropertySchemaConstants
    {
        public const string TABLE_NAME = "timezone_property_schemas";
    }

    public static class TimezoneShiftworkIntervalConstants
    {
        public const string TABLE_NAME = "timezone_shiftwork_intervals";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string PERIOD = "period";
        public const string TIMEZONE_ID = "timezone_id";
        public const string STARTED_AT = "started_at";
        public const string ENDED_AT = "ended_at";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
    
    /// <summary>
    /// Owner key timezone_shiftwork_interval_id.
    /// </summary>
    public static class TimezoneShiftworkIntervalPropertyConstants
    {
        public const string TABLE_NAME = "timezone_shiftwork_interval_properties";
        public const string TIMEZONE_SHIFTWORK_INTERVAL_ID = "timezone_shiftwork_interval_id";
    }
    
    public static class TimezoneShiftworkIntervalPropertySchemaConstants
    {
        public const string TABLE_NAME = "timezone_shiftwork_interval_property_schemas";
    }

    /// <summary>
    /// Vehicle row with license_plate, model and vin, tied to person_id.
    /// </summary>
    public static class VehicleConstants
    {
        public const string TABLE_NAME = "vehicles";
        public const string ID = "id";
        public const string SERIAL_ID = "serial_id";
        public const string NAME = "name";
        public const string LICENSE_PLATE = "license_plate";
        public const string MODEL = "model";
        public const string VIN = "vin";
        public const string EXTENDED_PARAMS = "extended_params";
        public const string PERSON_ID = "person_id";
        public const string CREATED_AT = "created_at";
        public const string UPDATED_AT = "updated_at";
    }
}
