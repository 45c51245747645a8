namespace ALRITRA
{
  using System;
  using System.Windows.Forms;

  
  /// <summary>
  /// Terminated handler
  /// </summary>
  public delegate void TerminatedHandler();
  
  /// <summary>
  /// Windows system folders enumeration as long constants
  /// </summary>
  public enum SystemFolders
  {

    /// <summary>
    /// Special folder for 'My Docments'
    /// </summary>
    Personal = 5,  // My Docments
    /// <summary>
    /// Special folder for 'Programs'
    /// </summary>
    Programs = 2,
    /// <summary>
    /// Special folder for 'Favorites'
    /// </summary>
    Favorites = 6,
    /// <summary>
    /// Special folder for 'StartUp'
    /// </summary>
    StartUp = 7,
    /// <summary>
    /// Special folder for 'Recent'
    /// </summary>
    Recent = 8,
    /// <summary>
    /// Special folder for 'Desktop'
    /// </summary>
    Desktop = 16,
    /// <summary>
    /// Special folder for 'Fonts'
    /// </summary>
    Fonts = 20
    
  }


  /// <summary>
  /// Units
  /// </summary>
  public enum UNITS
  {

    /// <summary>
    /// non defined
    /// </summary>
    NONE = 0,

    /// <summary>
    /// Meters
    /// </summary>
    METERS = 1,

    /// <summary>
    /// Feet
    /// </summary>
    FEET = 2,

    /// <summary>
    /// Meters per second
    /// </summary>
    METERS_PER_SECOND = 3,

    /// <summary>
    /// Knots
    /// </summary>
    KNOTS = 4,

    /// <summary>
    /// Kilometers
    /// </summary>
    KM = 5,

    /// <summary>
    /// Nautical miles
    /// </summary>
    NM = 6,

    /// <summary>
    /// Kilometers per hour
    /// </summary>
    KMH = 7,

    /// <summary>
    /// statute miles
    /// </summary>
    SM = 8
  }
  
  /// <summary>
  /// Altitude units
  /// </summary>
  public enum UNITS_ALTITUDE
  {

    /// <summary>
    /// meters
    /// </summary>
    meters,

    /// <summary>
    /// feet
    /// </summary>
    feet
  }
  
  /// <summary>
  /// Distance units
  /// </summary>
  public enum UNITS_DISTANCE
  {

    /// <summary>
    /// kilometers
    /// </summary>
    KM,

    /// <summary>
    /// nautical miles
    /// </summary>
    NM,

    /// <summary>
    /// statute miles
    /// </summary>
    SM
  }
  
  /// <summary>
  /// Lift units
  /// </summary>
  public enum UNITS_LIFT
  {

    /// <summary>
    /// m/s
    /// </summary>
    MS,

    /// <summary>
    /// knots
    /// </summary>
    Kts,

    /// <summary>
    /// feet per minute
    /// </summary>
    Fpm
  }

  
  /// <summary>
  /// Speed unit
  /// </summary>
  public enum UNITS_SPEED
  {

    /// <summary>
    /// kilometers per hour
    /// </summary>
    KMH,
    
    /// <summary>
    /// knots
    /// </summary>
    Knots,

    /// <summary>
    /// miles per hour
    /// </summary>
    MPH
  }

  /// <summary>
  /// Special flags
  /// </summary>
  [Flags]
  public enum USER_ATTR
  {

    /// <summary>
    /// Turnpoint
    /// </summary>
    turnpoint = 1,

    /// <summary>
    /// Airport
    /// </summary>
    airfield = 2,

    /// <summary>
    /// Mark
    /// </summary>
    markpoint = 4, 
    
    /// <summary>
    /// Landing point
    /// </summary>
    landingpoint = 8,

    /// <summary>
    /// Start
    /// </summary>
    start = 16,

    /// <summary>
    /// Finish
    /// </summary>
    finish = 32,

    /// <summary>
    /// Home
    /// </summary>
    home = 64,

    /// <summary>
    /// Thermal
    /// </summary>
    thermal = 128,

    /// <summary>
    /// Waypoint
    /// </summary>
    waypoint = 256,

    /// <summary>
    /// Airspace
    /// </summary>
    airspace = 512,

    /// <summary>
    /// Object can be moved
    /// </summary>
    moveable = 1024,

    /// <summary>
    /// Glider special pointer
    /// </summary>
    glider = 2048,
  }
  
}
