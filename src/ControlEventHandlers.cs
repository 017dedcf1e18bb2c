/*
 * Delegates for adding and loading controls; the load handler returns the Control it produces.
 */
namespace ixdavan
{
    using System.Web.UI;

    public delegate void AddControlEventHandler(object sender, AddControlEventArgs e);

    public delegate Control LoadControlEventHandler(object sender, LoadControlEventArgs e);
}
