// Stand-in for Microcharts' Orientation (not served).
namespace Microcharts;

public enum Orientation { Default, Horizontal, Vertical }
