/// <summary>
/// ThreeDigits is the parental gate with its own random code; FourDigits is an avatar's PIN.
/// </summary>
public enum PinCodeType
{
	ThreeDigits,
	FourDigits
}
