/*
 * Declares file_filter, a four-value enum: all, latest, newer, every.
 */
using System.Windows.Forms;

namespace Unit_Updater
{
	public enum file_filter {all, latest, newer, every};
}
