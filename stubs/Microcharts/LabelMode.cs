// Stand-in for Microcharts' LabelMode (not served).
namespace Microcharts;

public enum LabelMode { None, LeftOnly, RightOnly, LeftAndRight }
