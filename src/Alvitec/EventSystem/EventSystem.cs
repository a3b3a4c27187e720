// The maker's event system; AnalyticManager imports it but uses nothing of it.
namespace Alvitec.EventSystem
{
}
