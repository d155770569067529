/*
 * Implements IPmfViewRegistry while adding no members of its own.
 */
using Sage.PL.Reports.Services.Interfaces.Views;

namespace Sage.PL.Reports.Services.Services.Views
{
    public class PmfViewRegistry : IPmfViewRegistry
    {
    }
}
