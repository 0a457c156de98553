/// <summary>
/// Five enum values, TOUCH through MOVE, numbered 0 to 4 in declaration order.
/// </summary>
public enum TouchType { TOUCH, LONG, DRAG, SWYPE, MOVE }
