/*
 * Tests fix the behaviour of the spline, colour-parsing and car code with known inputs and
 * expected numbers. The spline and colour tests call static methods directly. The car tests
 * inherit SceneTest so that a scene and prefab exist. They build a fresh car in the constructor
 * and drive its velocity by calling applyVelSpline, then updateVelocity steps in that order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CtRmSplineTests
{
    [Fact]
    public void PointAtWholeTIsKnotTPlusOne()
    {
        Vector2[] points = { new Vector2(0f, 3f), new Vector2(1f, 7f), new Vector2(2f, 2f), new Vector2(3f, 9f), new Vector2(4f, 4f) };

        // At t = 0 the point has the y of points[1] (7), and at t = 1 it has the y of points[2]
        // (2), so a whole t maps to knot t + 1.
        Assert.Equal(7f, CtRmSpline.getSplinePoint(points, 0f).y, 4);
        Assert.Equal(2f, CtRmSpline.getSplinePoint(points, 1f).y, 4);
        // At 1.9999 the point only approaches points[3], so it is checked to two decimals.
        Assert.Equal(9f, CtRmSpline.getSplinePoint(points, 1.9999f).y, 2);
    }

    [Fact]
    public void VelocityCurveHasElevenKnotsMoreAndItsRanges()
    {
        Vector2[] points = CtRmSpline.RandomVelocitySpline(50);

        // Asking for 50 gives 61 knots, and the -4 case below still gives 11.
        Assert.Equal(61, points.Length);
        Assert.Equal(0f, points[1].y);
        Assert.Equal(100f, points[2].y);
        Assert.InRange(points[3].y, 110f, 210f);
        Assert.InRange(points[4].y, 165f, 315f);
        for (int i = 0; i < points.Length; i++)
        {
            // Knot x values start at 0 and rise by 100 each.
            Assert.Equal(100f * i, points[i].x);
            if (i >= 5)
                Assert.InRange(points[i].y, 30f, 230f);
        }
        Assert.Equal(11, CtRmSpline.RandomVelocitySpline(-4).Length);
    }
}

public class MyColorsTests
{
    [Fact]
    public void OnlyHashAndSixHexDigitsParse()
    {
        Color orange = MyColors.parseHexToRGB("#FF8000");
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), orange);

        // Each of these strings has no leading hash, the wrong length, a non-hex digit, or no text
        // at all, and each yields alpha 0, which the test treats as failure.
        foreach (string bad in new[] { "ff8000", "#ff80", "#ff80001", "#ffg000", "" })
            Assert.Equal(0f, MyColors.parseHexToRGB(bad).a);
    }

    [Fact]
    public void NamesInAnyCaseThenHex()
    {
        Assert.Equal(MyColors.parseHexToRGB("#ffd700"), MyColors.parseColor("GoLd"));
        Assert.Equal(MyColors.parseHexToRGB("#123456"), MyColors.parseColor("#123456"));
        // Only alpha is checked here, because this name gives an opaque colour of unchecked
        // channels.
        Assert.Equal(1f, MyColors.parseColor("Random").a);
        Assert.Equal(0f, MyColors.parseColor("nocolour").a);
    }
}

public class FormulaCarTests : SceneTest
{
    private readonly GameObject obj;
    private readonly FormulaCar car;

    public FormulaCarTests()
    {
        // xUnit builds the class once per test, so every test gets its own object and car.
        obj = Object.Instantiate(main.prefab);
        car = new FormulaCar("car", Color.white, obj, 7);
    }

    [Fact]
    public void GridSlotFromPosition()
    {
        // Lane 2, row 1.
        Assert.Equal(-186f, car.getX());
        Assert.Equal(-12f, car.getPos().y);
    }

    [Fact]
    public void SetColorIgnoresUnknownPartsAndAlphaZero()
    {
        Color[] before = obj.GetComponentsInChildren<Renderer>().Select(r => r.material.color).ToArray();

        // An alpha-0 colour and a part name the car lacks must both leave every renderer's colour
        // as captured above.
        car.setColor("!body", new Color(0f, 1f, 0f, 0f));
        car.setColor("!tyres", new Color(0f, 1f, 0f, 1f));

        Assert.Equal(before, obj.GetComponentsInChildren<Renderer>().Select(r => r.material.color));
    }

    [Fact]
    public void PastTheCurvesEndSpeedsUnderTwoSnapToZero()
    {
        Rigidbody2D body = obj.GetComponent<Rigidbody2D>();
        // A step of 0.5 lands exactly on the curve's end.
        foreach (float end in new[] { 1.5f, 5f })
            foreach (float td in new[] { 0.75f, 0.5f })
            {
                // Four equal knots give a flat curve at end, starting at 0 with step td.
                car.applyVelSpline(new[] { new Vector2(0f, end), new Vector2(1f, end), new Vector2(2f, end), new Vector2(3f, end) }, 0f, td);
                car.updateVelocity();
                car.updateVelocity();
                Assert.Equal(end, body.velocity.x, 4);

                car.updateVelocity();
                // After the third step the curve is past its end, so 1.5 (under 2) drops to 0
                // while 5 holds.
                Assert.Equal(end < 2f ? 0f : end, body.velocity.x, 4);
            }
    }
}
