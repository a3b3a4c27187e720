/*
 * Holds the three wheel trail objects of one ground surface and a trail pool transform, and picks
 * a trail by wheel type.
 */
using UnityEngine;

public sealed class VehicleGroundSurfaceTrails : MonoBehaviour
{
    [SerializeField]
    private Transform trailPool;
    [SerializeField]
    private Alvitec.FarLoneSails.VehicleMotorWheelTrail trailSmallWheel;
    [SerializeField]
    private Alvitec.FarLoneSails.VehicleMotorWheelTrail trailLeftWheel;
    [SerializeField]
    private Alvitec.FarLoneSails.VehicleMotorWheelTrail trailRightWheel;

    public Transform GetTrailPoolTransform()
    {
        return trailPool;
    }

    /// <summary>
    /// Right and Left map to their own trails; any other wheel type gets the small back-wheel
    /// trail.
    /// </summary>
    public Alvitec.FarLoneSails.VehicleMotorWheelTrail GetWheelTrail(Alvitec.FarLoneSails.WheelType wheel)
    {
        if (wheel == Alvitec.FarLoneSails.WheelType.Right)
        {
            return GetRightWheel();
        }

        if (wheel == Alvitec.FarLoneSails.WheelType.Left)
        {
            return GetLeftWheel();
        }

        return GetBackWheel();
    }


    public Alvitec.FarLoneSails.VehicleMotorWheelTrail GetLeftWheel()
    {
        return trailLeftWheel;
    }


    public Alvitec.FarLoneSails.VehicleMotorWheelTrail GetRightWheel()
    {
        return trailRightWheel;
    }


    public Alvitec.FarLoneSails.VehicleMotorWheelTrail GetBackWheel()
    {
        return trailSmallWheel;
    }
}
