// Stand-in for Microcharts' GraphPosition (not served).
namespace Microcharts;

public enum GraphPosition { Center, AutoFill }
