namespace Alvitec.FarLoneSails
{
    // Events of the vehicle
    public delegate void OnVehicleReady();
    public delegate void OnVehicleMove(bool isMoving);
    public delegate void OnVehicleSetFrontCover(bool state);
    public delegate void OnForceWithBrakesOn();
    public delegate void OnHitConstruction(float force, bool stopWall);

    // Events of the motor's steam
    public delegate void OnSteamPush(float force);
    public delegate void OnSteamDangerState(bool state);
    public delegate void OnSteamExplosion();

    // Events of the force buttons (engine lever)
    public delegate void OnButtonForceStart();
    public delegate void OnButtonForceStop();

    // Events of the sail
    public delegate void OnSailDamage(bool state);
    public delegate void OnSailByPassForce(float force);

    // Events of the leash, the character, the menus and the weather
    public delegate void OnPull(bool state);
    public delegate void OnCharacterTake(Character character);
    public delegate void OnScreenPause(bool state);
    public delegate void OnWeatherDayBrightnessChange(WeatherDayBrightness state);
}
