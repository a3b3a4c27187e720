/*
 * Concrete UnityEvent type whose listeners receive a GroundTypeVehicle argument.
 */
using UnityEngine.Events;

namespace Alvitec.FarLoneSails
{
	public class UnityEventSubsoil : UnityEvent<GroundTypeVehicle>
	{
	}
}
