namespace NORNERIO;

// What a CustomView draws on; the platform hands it to OnDraw.
public class Graphics
{
}
