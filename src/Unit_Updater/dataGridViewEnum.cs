/*
 * Declares three enums: two give the column orders of a production table and a service table, and
 * the third lists update outcomes from None to Unknown_Error.
 */
namespace Unit_Updater
{
	/// <summary>
	/// Members take the values 0, 1, 2 and so on in the order written, so inserting or moving a
	/// name changes the number behind every later name.
	/// </summary>
	enum production_columns { type_col, name_col, versions_col, port_col, update, instrument_status, update_error, available_files, instrument_id, instrument_baud, instrument_version, instrument_connection, instrument_serial, selected, status };
    enum service_columns { instrument_port, instrument_connection, instrument_name, instrument_version, instrument_serial, available_versions, selected, instrument_status, update, available_files, instrument_baud, instrument_id, update_error };
    enum update_errors { None, Port_Unavailable, File_Unavailable, Unit_Not_Responding, Unknown_Error };
}
