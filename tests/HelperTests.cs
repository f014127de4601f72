/*
 * Checks where the background painter puts its pixels, what the list helpers do, and how a figure
 * averages its links. Painter opens the main scene and returns a rescan of the texture, so each
 * assertion sees the pixels after the last paint call. The asserted numbers put world x and y from
 * -1 to 1 on a 72-pixel square centred on pixel (320, 180), which is 36 pixels per world unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HelperTests
{
    private static readonly Color Red = new Color(1f, 0f, 0f);

    /// <summary>
    /// The background painter of a fresh main scene, its texture and the pixels of a colour on it.
    /// </summary>
    private static (PaintTexture, Func<List<(int X, int Y)>>) Painter(Color color)
    {
        Scene.Open();
        var painter = Object.FindObjectsOfType<PaintTexture>().Single();
        var texture = (Texture2D)painter.GetComponent<Renderer>().material.mainTexture;
        // The returned function reads the texture again on every call, scanning row by row: index
        // i gives column i % width and row i / width.
        return (painter, () => Enumerable.Range(0, texture.width * texture.height)
            .Select(i => (i % texture.width, i / texture.width))
            .Where(p => texture.GetPixel(p.Item1, p.Item2).Equals(color)).ToList());
    }

    [Fact]
    public void RandomPaintFillsTheProjectedRectangleByDensity()
    {
        var (painter, red) = Painter(Red);
        // Density 0 paints nothing. Density 1 paints every pixel of the rectangle: 2 units × 36 =
        // 72 pixels a side, columns 284 to 355 and rows 144 to 215.
        painter.RandomPaint(-1f, 1f, -1f, 1f, Red, 0f);
        Assert.Empty(red());
        painter.RandomPaint(-1f, 1f, -1f, 1f, Red, 1f);
        var pixels = red();
        Assert.Equal(72 * 72, pixels.Count);
        Assert.Equal((284, 144, 355, 215), (pixels.Min(x => x.X), pixels.Min(x => x.Y), pixels.Max(x => x.X), pixels.Max(x => x.Y)));

        // A rectangle across the left edge paints up to it, not onto the right side.
        painter.RandomPaint(-10f, -8f, -1f, 1f, Red, 1f);
        Assert.Contains((0, 180), red());
        Assert.DoesNotContain(red(), x => x.X > 600);
    }

    [Fact]
    public void PaintCircleDrawsADiskAndStaysOnTheTextureAtAnEdge()
    {
        var (painter, red) = Painter(Red);
        // Here radius 10 is in pixels. Every red pixel lies strictly within distance 10 of (320,
        // 180), and (320, 189) and (311, 180) show that the disk reaches nine pixels out.
        painter.PaintCircle(Vector3.zero, 10, Red);
        Assert.All(red(), x => Assert.True(Math.Pow(x.X - 320, 2) + Math.Pow(x.Y - 180, 2) < 100));
        Assert.Contains((320, 189), red());
        Assert.Contains((311, 180), red());

        // World x of -5·640/360 falls on pixel column 0, so half the disk lies off the texture.
        painter.PaintCircle(new Vector3(-5f * 640 / 360, 0f), 10, Red);
        Assert.Contains((0, 180), red());
        Assert.DoesNotContain(red(), x => x.X > 600);
    }

    [Fact]
    public void RandomCirclePaintPaintsOnlyInsideItsRectangle()
    {
        var (painter, red) = Painter(Red);
        // With radius 40, the core of 0.2 × 40 = 8 pixels gives the squared-distance limit of 64
        // checked below.
        painter.RandomCirclePaint(new Vector3(-1f, -1f), new Vector3(1f, 1f), Vector3.zero, 40, Red, 1f);
        var pixels = red();
        // Full density within 0.2 of the radius from the centre.
        Assert.All(Enumerable.Range(313, 15).SelectMany(x => Enumerable.Range(173, 15).Select(y => (x, y)))
            .Where(p => Math.Pow(p.x - 320, 2) + Math.Pow(p.y - 180, 2) < 64), p => Assert.Contains(p, pixels));
        // Paint stays inside the same 72-pixel square, although a radius of 40 pixels would reach
        // past it.
        Assert.All(pixels, x => Assert.True(x.X >= 284 && x.X < 356 && x.Y >= 144 && x.Y < 216));
        // At least a fifth of the square is painted, but never every pixel.
        Assert.InRange(pixels.Count, 72 * 72 / 5, 72 * 72 - 1);

        painter.RandomCirclePaint(new Vector3(-10f, -1f), new Vector3(-8f, 1f), new Vector3(-9f, 0f), 40, Red, 1f);
        Assert.DoesNotContain(red(), x => x.X > 600);
    }

    [Fact]
    public void ListExtensionsFilterRemoveAndDraw()
    {
        // RemoveNull drops the one null. Since items ends as a, 1, b, the filters took the
        // exceptions out of items itself; FilterOut with Exception also removes an
        // ArgumentException, because that is a subclass.
        var items = new List<object> { "a", null, 1, new ArgumentException(), new Exception() };
        Assert.Equal(4, items.RemoveNull().Count);
        Assert.Equal(new[] { typeof(string), typeof(int), typeof(Exception) },
            items.FilterOut<object, ArgumentException>().Select(x => x.GetType()));
        Assert.Equal(new object[] { "a", 1 }, items.FilterOut<object, Exception>());
        items.AddIfNotNull(null);
        items.AddIfNotNull("b");
        Assert.Equal(new object[] { "a", 1, "b" }, items);
        var words = new List<string> { "a", "b", "a" };
        // Remove takes out one occurrence of each listed word, here the first a, and skips c
        // because it is absent.
        words.Remove(new List<string> { "a", "c" });
        Assert.Equal(new[] { "b", "a" }, words);
        Assert.Contains(items.GetRandom(), items);
        Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().GetRandom());
    }

    [Fact]
    public void AFigureAveragesItsConnectionsColourAndPlace()
    {
        Scene.Open();
        var f = Scene.Active;
        // Averaging the two linked figures gives colour ((1+0)/2, (0+0.4)/2, (0.2+1)/2) = (0.5,
        // 0.2, 0.6) and place ((-2+4)/2, (1+3)/2) = (1, 2).
        f[1].ChangeColor(new Color(1f, 0f, 0.2f));
        f[2].ChangeColor(new Color(0f, 0.4f, 1f));
        f[1].transform.position = new Vector3(-2f, 1f);
        f[2].transform.position = new Vector3(4f, 3f);
        f[0].ConnectTo(f[1], null, 0, 0.9f, null, "dog");
        f[0].ConnectTo(f[2], null, 0, 0.9f, null, "cat");
        Scene.Near(new Vector2(1f, 2f), f[0].ConnectionCenter);
        f[0].TakeAverageColor();
        Assert.Equal(new Color(0.5f, 0.2f, 0.6f, 1.5f), f[0].CurrentColor);
        Assert.Equal(f[0].AverageColor, f[0].CurrentColor);
    }
}
