/*
 * Declares the instrument type codes that CreateInstrument maps to classes, and the port kinds
 * used to tag and filter ports.
 */
using System.IO.Ports;

namespace Unit_Updater
{
	public enum instr_type
	{
		none,
		uvdas,
		u150_vdas,
		u80_vdas,
		base_board,
		copro_board,
		tes_ic,
		tes_ui,
		telvera_ic,
		telvera_ui,
		vdas2
	};

	public enum port_type
    {
        None,
        Unknown,
        Serial,
        USB,
        Bluetooth,
        USB_and_Serial,
        All
    };

}
