/*
 * Sprite, gauge and scroll-bar drawing, plus the grid, math and array helpers that go with them,
 * for the partial AppData class. The sprite routines read the rows of a Seb frame and blit each
 * one with a shift, scale or mirror; the gauges and scroll bars are built from those routines and
 * from resCom_'s sprite sets. The coordinate helpers turn grid cells into isometric screen points
 * and convert between isometric and top views. Many helpers return a shared scratch array field,
 * so a caller must read or copy the result before calling the same helper again. The rest covers
 * clamping, save-flag bits, season time, war setup, world-map growth and sea shading.
 */
namespace main {
using System;
using java.lang;
using java.util;
using kairo.unity.math;
using kairo.unity.ui;
using game;
using data;
using kairo.unity.graph;
using kairo.unity.util;

public partial class AppData
{
    /// <summary>
    /// Picks a cell further along a horizontal strip by moving each sprite's source x right by ucnt
    /// sprite widths. If the shifted cell would not end strictly inside the image, the base cell is
    /// drawn instead. For example, with source x 0, width 16 and ucnt 2, an image 64 wide gives
    /// 0+32+16=48&lt;64, so source x 32 is drawn; an image 48 wide fails the test and source x 0 is
    /// drawn.
    /// </summary>
    public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt)
    {
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            // Unlike the DrawSeb overloads, this one does not skip negative image indexes, so
            // every row of the frame must name a valid entry of imgs.
            Image img = imgs[element[1]];
            if ((element[2] + (ucnt * element[4])) + element[4] < img.GetWidth())
            {
                g.DrawImage(img, x + element[6], y + element[7], element[2] + (ucnt * element[4]), element[3], element[4], element[5]);
            }
            else
            {
                g.DrawImage(img, x + element[6], y + element[7], element[2], element[3], element[4], element[5]);
            }
        }
    }

    /// <summary>
    /// Same shift-and-fallback rule as the overload above, but only for the one sprite at the given
    /// layer of the frame.
    /// </summary>
    public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt)
    {
        int[] element = seb.GetSprite(frame, layer);
        Image img = imgs[element[1]];
        if ((element[2] + (ucnt * element[4])) + element[4] < img.GetWidth())
        {
            g.DrawImage(img, x + element[6], y + element[7], element[2] + (ucnt * element[4]), element[3], element[4], element[5]);
        }
        else
        {
            g.DrawImage(img, x + element[6], y + element[7], element[2], element[3], element[4], element[5]);
        }
    }

    /// <summary>
    /// Vertical form of DrawSebU: the source y moves down by vcnt sprite heights and is checked
    /// against the image height, falling back to the base cell when the shifted cell would not end
    /// inside it.
    /// </summary>
    public void DrawSebV(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt)
    {
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            Image img = imgs[element[1]];
            if ((element[3] + (vcnt * element[5])) + element[5] < img.GetHeight())
            {
                g.DrawImage(img, x + element[6], y + element[7], element[2], element[3] + (vcnt * element[5]), element[4], element[5]);
            }
            else
            {
                g.DrawImage(img, x + element[6], y + element[7], element[2], element[3], element[4], element[5]);
            }
        }
    }

    /// <summary>
    /// Every sprite is cut from the single image passed in, so element[1] serves only as a flag
    /// here: rows with a negative value are skipped.
    /// </summary>
    public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame)
    {
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            if (element[1] < 0)
            {
                continue;
            }
            g.DrawImage(img, x + element[6], y + element[7], element[2], element[3], element[4], element[5]);
        }
    }

    public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ratioX, int ratioY)
    {
        // Passing -1 for both sizes keeps each sprite at its own width and height, so only the
        // ratio crop applies.
        DrawSeb(g, x, y, seb, imgs, frame, ratioX, ratioY, -1, -1);
    }

    /// <summary>
    /// Each sprite is stretched to w x h (-1 keeps its own size), and only ratioX/1000 of its width
    /// and ratioY/1000 of its height are drawn, from the left and top.
    /// </summary>
    public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ratioX, int ratioY, int w, int h)
    {
        foreach (int[] element in seb.GetSprites(frame))
        {
            if (element[1] < 0)
            {
                continue;
            }
            // Multiplying before dividing keeps precision. For example, a sprite 40 wide with w -1
            // and ratioX 500 gives dw 20 and a source width of 20, so its left half is drawn at
            // natural size; with w 100 and ratioX 1000 the full 40 pixels are stretched to 100.
            int dw = (w == -1 ? element[4] : w) * ratioX / 1000;
            int dh = (h == -1 ? element[5] : h) * ratioY / 1000;
            g.DrawScaledImage(imgs[element[1]], x + element[6], y + element[7], dw, dh, element[2], element[3], element[4] * ratioX / 1000, element[5] * ratioY / 1000);
        }
    }

    /// <summary>
    /// Mirrors each sprite's placement around x: the sprite's left edge goes to x minus its offset
    /// minus its width. For example, offset 10 and width 20 at x 100 covers 70..90, the reflection
    /// of 110..130. Only the position changes; the same source rectangle is passed as in the other
    /// overloads.
    /// </summary>
    public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs)
    {
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            if (element[1] < 0)
            {
                continue;
            }
            g.DrawImage(imgs[element[1]], x - element[6] - element[4], y + element[7], element[2], element[3], element[4], element[5]);
        }
    }

    /// <summary>
    /// Takes images from the Seb's own ResourceManager instead of a caller array, and scales each
    /// sprite's whole source rectangle to width x height, with -1 keeping that sprite's own size on
    /// that axis.
    /// </summary>
    public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int width, int height)
    {
        ResourceManager res = seb.GetManager();
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            if (element[1] < 0)
            {
                continue;
            }
            int dw = width;
            int dh = height;
            if (dw == -1)
            {
                dw = element[4];
            }
            if (dh == -1)
            {
                dh = element[5];
            }
            Image img = res.img[element[1]];
            g.DrawScaledImage(img, x + element[6], y + element[7], dw, dh, element[2], element[3], element[4], element[5]);
        }
    }

    /// <summary>
    /// Also lets the caller replace the source rectangle. Each of the six size and source values
    /// falls back to the sprite's own value when it is -1, and any replacement given applies to
    /// every sprite in the frame.
    /// </summary>
    public void DrawSebScale(Graphics g, int x, int y, int width, int height, Seb seb, int frame, int sx, int sy, int swidth, int sheight)
    {
        ResourceManager res = seb.GetManager();
        int[][] sprites = seb.GetSprites(frame);
        foreach (int[] element in sprites)
        {
            if (element[1] < 0)
            {
                continue;
            }
            int dw = width == -1 ? element[4] : width;
            int dh = height == -1 ? element[5] : height;
            int xsrc = sx == -1 ? element[2] : sx;
            int ysrc = sy == -1 ? element[3] : sy;
            int swsrc = swidth == -1 ? element[4] : swidth;
            int shsrc = sheight == -1 ? element[5] : sheight;
            Image img = res.img[element[1]];
            g.DrawScaledImage(img, x + element[6], y + element[7], dw, dh, xsrc, ysrc, swsrc, shsrc);
        }
    }

    public bool IsPushSoftLabel(int softlabel)
    {
        return IsPushSoftLabel(softlabel, 0);
    }

    /// <summary>
    /// True when the left soft label currently shows softLabels_[softlabel] and pulse 2097152 is
    /// set, or when the right label matches and pulse 4194304 is set, or whenever the extra key
    /// pulses. The left side is tested first, and either match returns at once.
    /// </summary>
    public bool IsPushSoftLabel(int softlabel, int key)
    {
        string labelL = canvas_.GetSoftLabelL();
        string labelR = canvas_.GetSoftLabelR();
        if ((labelL.Equals(softLabels_[softlabel]) && canvas_.CheckKeyPulse(2097152)) || canvas_.CheckKeyPulse(key))
        {
            return true;
        }
        if ((labelR.Equals(softLabels_[softlabel]) && canvas_.CheckKeyPulse(4194304)) || canvas_.CheckKeyPulse(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The upper bound is applied before the lower one, so when min is greater than max the result
    /// is min. For example, Clamp(5, 10, 3) first becomes 3 and then 10.
    /// </summary>
    public static int Clamp(int val, int min, int max)
    {
        if (val > max)
        {
            val = max;
        }
        if (val < min)
        {
            val = min;
        }
        return val;
    }

    /// <summary>
    /// Same order as the int overload, so min wins when the bounds are reversed.
    /// </summary>
    public static float Clamp(float val, float min, float max)
    {
        if (val > max)
        {
            val = max;
        }
        if (val < min)
        {
            val = min;
        }
        return val;
    }

    /// <summary>
    /// Same order as the int overload, so min wins when the bounds are reversed.
    /// </summary>
    public static long Clamp(long val, long min, long max)
    {
        if (val > max)
        {
            val = max;
        }
        if (val < min)
        {
            val = min;
        }
        return val;
    }

    public static int ClampMin(int val, int min)
    {
        if (val < min)
        {
            return min;
        }
        return val;
    }

    public static int ClampMax(int val, int max)
    {
        if (val > max)
        {
            return max;
        }
        return val;
    }

    public static long ClampMin(long val, long min)
    {
        if (val < min)
        {
            return min;
        }
        return val;
    }

    public static long ClampMax(long val, long max)
    {
        if (val > max)
        {
            return max;
        }
        return val;
    }

    public static float ClampMin(float val, float min)
    {
        if (val < min)
        {
            return min;
        }
        return val;
    }

    public static float ClampMax(float val, float max)
    {
        if (val > max)
        {
            return max;
        }
        return val;
    }

    public static int Max(int v1, int v2)
    {
        if (v1 < v2)
        {
            return v2;
        }
        return v1;
    }

    public static int Min(int v1, int v2)
    {
        if (v1 < v2)
        {
            return v1;
        }
        return v2;
    }

    /// <summary>
    /// Puts a comma between each group of three digits, counting from the right, and puts the minus
    /// sign back at the end. For example, -1234567 gives "-1,234,567".
    /// </summary>
    public static string CommaSeparate(long value)
    {
        bool isMinus = value < 0;
        if (isMinus)
        {
            value = -value;
        }
        // Concatenating with a string turns the number into its decimal digits.
        string str = string.Empty + value;
        string result = string.Empty;
        int numCount = 0;
        for (int n = StringEx.Length(str) - 1; n >= 0; n--)
        {
            // Walking from the last digit, a comma goes in before the 4th, 7th and later digits,
            // never before the first one processed. For 1000 the digits 0,0,0 are added, then a
            // comma, then 1, giving "1,000".
            if (numCount > 0 && numCount % 3 == 0)
            {
                result = ',' + result;
            }
            result = StringEx.CharAt(str, n) + result;
            numCount++;
        }
        if (isMinus)
        {
            result = "-" + result;
        }
        return result;
    }

    /// <summary>
    /// Moves the frame's bounding rectangle from sprite-relative to drawing coordinates; only the
    /// corner moves, while width and height are copied unchanged. The result is the shared
    /// getBRectSeb_tmp array.
    /// </summary>
    public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
    {
        short[] bRect = seb.GetBoundingRect(frame);
        getBRectSeb_tmp[0] = x + bRect[0];
        getBRectSeb_tmp[1] = y + bRect[1];
        getBRectSeb_tmp[2] = bRect[2];
        getBRectSeb_tmp[3] = bRect[3];
        return getBRectSeb_tmp;
    }

    /// <summary>
    /// Draws the track from sprites first and the thumb on top of it afterwards. Raising maximum to
    /// at least largeChange-1 keeps the thumb no longer than the track and keeps lim at zero or
    /// above.
    /// </summary>
    public void DrawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
    {
        if (maximum < (largeChange - 1))
        {
            maximum = largeChange - 1;
        }
        resCom_.DrawSeb(g, x, y, RESCOM_SEB_SCROLL_UI, 0);
        resCom_.DrawSeb(g, x, y + h - 2, RESCOM_SEB_SCROLL_UI, 1);
        int[] es = resCom_.seb[RESCOM_SEB_SCROLL_UI].GetSprite(2, 0);
        int yy0 = y + 2;
        int hh = h - 4;
        // Tiles the middle track sprite down the inner height in strips of its own height; the
        // last strip is cut to whatever height remains, so the track ends exactly at the bottom
        // cap.
        while (hh > 0)
        {
            int v = ClampMax(es[5], hh);
            g.DrawImage(resCom_.img[es[1]], x + es[6], yy0 + es[7], es[2], es[3], es[4], v);
            hh -= v;
            yy0 += v;
        }
        // From here x, y and h describe the inner track, one pixel left of the frame sprites and
        // without the 2-pixel caps.
        x--;
        y += 2;
        h -= 4;
        // The thumb length is the visible share of the content. For example, inner height 100,
        // maximum 99 and largeChange 20 give hr 20, leaving 80 pixels of travel.
        int hr = Clamp((largeChange * h) / (maximum + 1), 0, h);
        h -= hr;
        // lim is the highest scroll value. With the numbers above lim is 80, so value 40 moves the
        // thumb down 40*80/80 = 40 pixels, and a value of 100 is clamped to 80, putting the thumb
        // at the bottom. When everything fits, lim is 0 and the thumb stays at the top.
        int lim = maximum + 1 - largeChange;
        if (lim > 0)
        {
            value = ClampMax(value, lim);
            if (maximum > 0)
            {
                y += (value * h) / lim;
            }
        }
        // The thumb's top cap sits 2 pixels above the thumb body and its bottom cap just below it;
        // the body is then tiled like the track.
        resCom_.DrawSeb(g, x, y - 2, RESCOM_SEB_SCROLL_UI, 3);
        resCom_.DrawSeb(g, x, y + hr, RESCOM_SEB_SCROLL_UI, 4);
        es = resCom_.seb[RESCOM_SEB_SCROLL_UI].GetSprite(5, 0);
        yy0 = y;
        hh = hr;
        while (hh > 0)
        {
            int v = ClampMax(es[5], hh);
            g.DrawImage(resCom_.img[es[1]], x + es[6], yy0 + es[7], es[2], es[3], es[4], v);
            hh -= v;
            yy0 += v;
        }
    }

    /// <summary>
    /// Unlike the vertical bar, this one is drawn entirely with filled rectangles: a 1-pixel rail
    /// near the top, two end posts, and a thumb with recoloured corner pixels.
    /// </summary>
    public void DrawHorizontalScroll(Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
    {
        if (maximum < (largeChange - 1))
        {
            maximum = largeChange - 1;
        }
        g.SetColor(Graphics.GetColorOfRGB(59, 194, 228));
        g.FillRect(x, y + 1, w - 2, 1);
        g.FillRect(x, y, 1, h);
        g.FillRect(x - 1 + w - 2, y, 1, h);
        // maximum can still be negative here when largeChange is zero or less; forcing it to 0
        // keeps the divisor below at 1 or more.
        if (maximum < 0)
        {
            maximum = 0;
        }
        // Thumb position and length are shares of the full width. For example, w 100, maximum 99,
        // largeChange 25 and value 50 give xx = x+50 and ww 25; any part past x+w is cut off, and
        // a thumb of zero width or less draws nothing.
        int xx = x + (value * w) / (maximum + 1);
        int ww = (largeChange * w) / (maximum + 1);
        if ((xx + ww) > (x + w))
        {
            ww = x + w - xx;
        }
        if (ww <= 0)
        {
            return;
        }
        g.SetColor(Graphics.GetColorOfRGB(13, 161, 225));
        g.FillRect(xx, y, ww, h);
        g.SetColor(Graphics.GetColorOfRGB(59, 194, 228));
        g.FillRect(xx, y, 1, 1);
        g.FillRect(xx, y + h - 1, 1, 1);
        g.FillRect(xx + ww - 1, y, 1, 1);
        g.FillRect(xx + ww - 1, y + h - 1, 1, 1);
    }

    /// <summary>
    /// random is a static field shared by every caller of Random, so one seed makes every later
    /// Random call repeat the same sequence.
    /// </summary>
    public static void Randomize(long seed)
    {
        random.SetSeed(seed);
    }

    /// <summary>
    /// For positive n the result is in 0..n-1. Abs keeps a negative NextInt from giving a negative
    /// remainder. Non-positive n adds an error log entry and gives 0.
    /// </summary>
    public static int Random(int n)
    {
        if (n <= 0)
        {
            apdat_.AddErrorLog("random(" + n + ")");
            return 0;
        }
        return JMath.Abs(random.NextInt() % n);
    }

    /// <summary>
    /// Grid cells map to screen points on a diamond lattice: each step in xi moves right 30 and
    /// down 15, each step in yi moves left 30 and down 15. For example, cell (2,1) is at (30,45).
    /// </summary>
    public int GetIsometricX(int xi, int yi)
    {
        return (xi * 30) - (yi * 30);
    }

    public int GetIsometricY(int xi, int yi, int stepY)
    {
        return (yi * stepY) + (xi * stepY);
    }

    public int GetIsometricX(int xi, int yi, int stepX)
    {
        return (xi * stepX) - (yi * stepX);
    }

    public int GetIsometricY(int xi, int yi)
    {
        return GetIsometricY(xi, yi, 15);
    }

    /// <summary>
    /// Both GetIsometric overloads write to the same getIsometricView_tmp array, so a result is
    /// overwritten by the next call to either one.
    /// </summary>
    public int[] GetIsometric(int xi, int yi)
    {
        getIsometricView_tmp[0] = GetIsometricX(xi, yi);
        getIsometricView_tmp[1] = GetIsometricY(xi, yi);
        return getIsometricView_tmp;
    }

    public int[] GetIsometric(int xi, int yi, int stepX, int stepY)
    {
        getIsometricView_tmp[0] = GetIsometricX(xi, yi, stepX);
        getIsometricView_tmp[1] = GetIsometricY(xi, yi, stepY);
        return getIsometricView_tmp;
    }

    /// <summary>
    /// Adds half a cell (30,15) to reach the centre, then moves along the two lattice axes: each
    /// unit of ofsx adds (+2,+1) and each unit of ofsy adds (-2,+1). For example, cell (1,0) with
    /// no offset gives (60,30).
    /// </summary>
    public int[] GetCellCenter(int xi, int yi, int ofsx, int ofsy)
    {
        getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 30 + ((ofsx - ofsy) * 2);
        getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 15 + ((ofsx + ofsy) * 1);
        return getCellCenter_tmp;
    }

    public int[] GetCellCenter(int xi, int yi)
    {
        return GetCellCenter(xi, yi, 0, 0);
    }

    /// <summary>
    /// With TransformTopViewY this shears and rotates the isometric axes onto a square grid; for
    /// example, iso (60,30) becomes top (120,0). isoX/2 truncates toward zero, so odd or negative
    /// isoX lose half a unit.
    /// </summary>
    public int TransformTopViewX(int isoX, int isoY)
    {
        return isoX + (isoY * 2);
    }

    public int TransformTopViewY(int isoX, int isoY)
    {
        return isoY - (isoX / 2);
    }

    public int[] TransformTopView(int isoX, int isoY)
    {
        transformTopView_tmp[0] = TransformTopViewX(isoX, isoY);
        transformTopView_tmp[1] = TransformTopViewY(isoX, isoY);
        return transformTopView_tmp;
    }

    /// <summary>
    /// Inverse of TransformTopView: top (120,0) gives iso (60,30) again. Integer division drops odd
    /// remainders, so odd inputs may not round-trip exactly.
    /// </summary>
    public int TransformIsometricViewX(int topX, int topY)
    {
        return (topX / 2) - topY;
    }

    public int TransformIsometricViewY(int topX, int topY)
    {
        return (topY + (topX / 2)) / 2;
    }

    public int[] TransformIsometricView(int topX, int topY)
    {
        transformIsometricView_tmp[0] = TransformIsometricViewX(topX, topY);
        transformIsometricView_tmp[1] = TransformIsometricViewY(topX, topY);
        return transformIsometricView_tmp;
    }

    /// <summary>
    /// lo is cast to uint so its sign bit does not fill the upper half with ones. For example, hi 1
    /// and lo -1 give 4294967296 | 4294967295 = 8589934591.
    /// </summary>
    public long IntsToLong(int hi, int lo)
    {
        return ((long)hi << 32) | (uint)lo;
    }

    /// <summary>
    /// A null array counts as empty and sums to 0.
    /// </summary>
    public static long Sum(long[] list)
    {
        if (list == null)
        {
            return 0;
        }
        long sum = 0;
        for (int n = 0; n < list.Length; n++)
        {
            sum += list[n];
        }
        return sum;
    }

    public static int Sum(int[] list)
    {
        if (list == null)
        {
            return 0;
        }
        int sum = 0;
        for (int n = 0; n < list.Length; n++)
        {
            sum += list[n];
        }
        return sum;
    }

    /// <summary>
    /// Null or empty input gives 0; otherwise integer division truncates, so {1,2} averages to 1.
    /// </summary>
    public static int Avg(int[] list)
    {
        if (list == null || list.Length == 0)
        {
            return 0;
        }
        int sum = 0;
        for (int n = 0; n < list.Length; n++)
        {
            sum += list[n];
        }
        return sum / list.Length;
    }

    public static void ArrayInit(int[] list, int value)
    {
        for (int n = 0; n < list.Length; n++)
        {
            list[n] = value;
        }
    }

    /// <summary>
    /// The ArrayChange overloads swap two entries in place; passing the same index twice leaves the
    /// list unchanged.
    /// </summary>
    public static void ArrayChange(int[] list, int index1, int index2)
    {
        int tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }

    public static void ArrayChange(bool[] list, int index1, int index2)
    {
        bool tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }

    public static void ArrayChange(object[] list, int index1, int index2)
    {
        object tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }

    public static void ArrayChange(Vector list, int index1, int index2)
    {
        object tmp = list.ElementAt(index1);
        list.SetElementAt(list.ElementAt(index2), index1);
        list.SetElementAt(tmp, index2);
    }

    /// <summary>
    /// Swaps through the backing elementData array directly instead of through accessor methods.
    /// </summary>
    public static void ArrayChange(FastVector list, int index1, int index2)
    {
        object tmp = list.elementData[index1];
        list.elementData[index1] = list.elementData[index2];
        list.elementData[index2] = tmp;
    }

    public static void ArrayInit(int[][] list, int value)
    {
        for (int n = 0; n < list.Length; n++)
        {
            for (int n2 = 0; n2 < list[n].Length; n2++)
            {
                list[n][n2] = value;
            }
        }
    }

    public static void ArrayInit(bool[][] list, bool value)
    {
        for (int n = 0; n < list.Length; n++)
        {
            for (int n2 = 0; n2 < list[n].Length; n2++)
            {
                list[n][n2] = value;
            }
        }
    }

    public static int[] ArrayCopy(int[] list)
    {
        int[] copy = new int[list.Length];
        JSystem.Arraycopy(list, 0, copy, 0, list.Length);
        return copy;
    }

    /// <summary>
    /// Each row gets its own new array, so the copy shares no rows with the source, and jagged row
    /// lengths are kept.
    /// </summary>
    public static int[][] ArrayCopy(int[][] list)
    {
        int[][] copy = new int[list.Length][];
        for (int n = 0; n < list.Length; n++)
        {
            copy[n] = new int[list[n].Length];
            JSystem.Arraycopy(list[n], 0, copy[n], 0, list[n].Length);
        }
        return copy;
    }

    /// <summary>
    /// Copies down to the innermost int rows through the 2D overload, so nothing is shared with the
    /// source at any level.
    /// </summary>
    public static int[][][] ArrayCopy(int[][][] list)
    {
        int[][][] copy = new int[list.Length][][];
        for (int n = 0; n < list.Length; n++)
        {
            copy[n] = ArrayCopy(list[n]);
        }
        return copy;
    }

    /// <summary>
    /// The result is always the fixed rectangle 0,0,32,32. A new array is stored in
    /// getImageRect_tmp on each call, so an earlier result is not overwritten by a later one.
    /// </summary>
    public static int[] GetImageRect(Image img)
    {
        getImageRect_tmp = new int[] { 0, 0, 32, 32 };
        return getImageRect_tmp;
    }

    /// <summary>
    /// These flags live as bits of save_.ints[SAVEI_FLAG], so they persist with the save data.
    /// </summary>
    public bool Check(int bit)
    {
        return BitUtil.Check(save_.ints[SAVEI_FLAG], bit);
    }

    /// <summary>
    /// The flag word is an int passed by value, so On and Off must store BitUtil's return value
    /// back into save_.ints.
    /// </summary>
    public void On(int bit)
    {
        save_.ints[SAVEI_FLAG] = BitUtil.On(save_.ints[SAVEI_FLAG], bit);
    }

    public void Off(int bit)
    {
        save_.ints[SAVEI_FLAG] = BitUtil.Off(save_.ints[SAVEI_FLAG], bit);
    }

    public int[] GetDrawChipModelPosition(int x, int y, int w, int h, Building b)
    {
        return GetDrawChipModelPosition(x, y, w, h, b.model_, b.frame_);
    }

    /// <summary>
    /// Centres a building model in the box x,y,w,h and rests it on the bottom edge. width and
    /// height are footprint sizes minus one; their difference shifts x by 15 per cell, and the 30
    /// removed is half of a 60-pixel cell. The bounding-rect step then balances the overhang: for a
    /// 1x1 model in a box at 0 with w 100, x starts at 20, and a rect at left 0 with width 80
    /// overhangs 20 on the right only, so x moves left 10 to 10.
    /// </summary>
    public int[] GetDrawChipModelPosition(int x, int y, int w, int h, ChipModel model, int frame)
    {
        int width = model.GetWidthNum(frame) - 1;
        int height = model.GetHeightNum(frame) - 1;
        getDrawChipModelPosition_tmp[0] = x + (w / 2) - 30 + ((-width + height) * 30) / 2;
        getDrawChipModelPosition_tmp[1] = (y + h) - 29;
        Seb seb = model.GetSeb();
        short[] bRect = seb.GetBoundingRect(frame);
        int xx0 = -bRect[0];
        int xx1 = bRect[0] + bRect[2] - 60;
        getDrawChipModelPosition_tmp[0] -= (xx1 - xx0) / 2;
        return getDrawChipModelPosition_tmp;
    }

    /// <summary>
    /// Linear search on column 0 of each row; the first matching row wins if IDs repeat, null means
    /// no match, and every row must have at least one element.
    /// </summary>
    public int[] SearchScript(int[][] script, int scrId)
    {
        for (int n = 0; n < script.Length; n++)
        {
            if (script[n][0] == scrId)
            {
                return script[n];
            }
        }
        return null;
    }

    /// <summary>
    /// The saved month is shifted up by one before the season lookup.
    /// </summary>
    public int GetSeasonTime()
    {
        return GetSeasonTime(save_.ints[SAVEI_MONTH] + 1, GetTime());
    }

    /// <summary>
    /// Reduces the month to its place inside a three-month group: 3-5, 6-8 and 9-11 become 0-2,
    /// while every other value is taken modulo 12, so 12 gives 0 and 1 and 2 stay as they are. Each
    /// step adds 24*60*60 = 86400, so month 7 with time 3600 gives 90000.
    /// </summary>
    public int GetSeasonTime(int month, int time)
    {
        if (3 <= month && month <= 5)
        {
            month -= 3;
        }
        else if (6 <= month && month <= 8)
        {
            month -= 6;
        }
        else if (9 <= month && month <= 11)
        {
            month -= 9;
        }
        else
        {
            month = month % 12;
        }
        return (month * 24 * 60 * 60) + time;
    }

    public int GetSeasonHour()
    {
        return GetSeasonHour(save_.ints[SAVEI_MONTH] + 1, GetTime());
    }

    /// <summary>
    /// The season time from above divided by TIME_HOUR.
    /// </summary>
    public int GetSeasonHour(int month, int time)
    {
        return GetSeasonTime(month, time) / TIME_HOUR;
    }

    /// <summary>
    /// A non-positive max is replaced by 1/1, so the gauge shows full instead of dividing by zero.
    /// Frames 0 and 1 are 2-pixel end caps, frame 2 is stretched over the inner w-4 pixels, and the
    /// fill frame 3+color is stretched to gw one pixel lower. For example, w 104, value 30 and max
    /// 60 give gw 50.
    /// </summary>
    public void DrawRankingGauge(Graphics g, int x, int y, int w, int value, int max, int color)
    {
        if (max <= 0)
        {
            value = 1;
            max = 1;
        }
        value = Clamp(value, 0, max);
        int gw = 0;
        if (max > 0)
        {
            gw = (value * (w - 4)) / max;
        }
        resCom_.DrawSeb(g, x, y, RESCOM_SEB_RANKING_GAUGE, 0);
        resCom_.DrawSeb(g, x + w - 2, y, RESCOM_SEB_RANKING_GAUGE, 1);
        if ((w - 4) > 0)
        {
            DrawSeb(g, x + 2, y, resCom_.seb[RESCOM_SEB_RANKING_GAUGE], resCom_.img, 2, 1000, 1000, w - 4, -1);
        }
        if (gw > 0)
        {
            DrawSeb(g, x + 2, y + 1, resCom_.seb[RESCOM_SEB_RANKING_GAUGE], resCom_.img, 3 + color, 1000, 1000, gw, -1);
        }
    }

    /// <summary>
    /// A negative w gives the same bar width but anchors the fill to the right end. For example, w
    /// -54 with value 1 of 2 gives inner width 50 and gw 25, drawn from x+27 to x+52, just before
    /// the right cap.
    /// </summary>
    public void DrawSoldierGauge(Graphics g, int x, int y, int w, int value, int max)
    {
        if (max <= 0)
        {
            value = 1;
            max = 1;
        }
        value = Clamp(value, 0, max);
        bool dir = w < 0;
        w = JMath.Abs(w);
        resCom_.DrawSeb(g, x, y, RESCOM_SEB_SOLDIER_BAR, 0);
        resCom_.DrawSeb(g, x + w - 2, y, RESCOM_SEB_SOLDIER_BAR, 1);
        if ((w - 4) > 0)
        {
            DrawSeb(g, x + 2, y, resCom_.seb[RESCOM_SEB_SOLDIER_BAR], resCom_.img, 2, 1000, 1000, w - 4, -1);
        }
        int gw = 0;
        if (max > 0)
        {
            gw = (value * (w - 4)) / max;
        }
        if (gw > 0)
        {
            int xx = x + 2;
            if (dir)
            {
                xx = x + w - 2 - gw;
            }
            DrawSeb(g, xx, y + 2, resCom_.seb[RESCOM_SEB_SOLDIER_BAR], resCom_.img, 3, 1000, 1000, gw, -1);
        }
    }

    /// <summary>
    /// The bg flag chooses which layer this call draws: the frame when true, only the fill when
    /// false. The two layers are never drawn in one call, so a full gauge needs one call of each.
    /// </summary>
    public void DrawSoldierGauge(Graphics g, int x, int y, int w, int value, int max, bool bg)
    {
        if (max <= 0)
        {
            value = 1;
            max = 1;
        }
        value = Clamp(value, 0, max);
        bool dir = w < 0;
        w = JMath.Abs(w);
        if (bg)
        {
            resCom_.DrawSeb(g, x, y, RESCOM_SEB_SOLDIER_BAR, 0);
            resCom_.DrawSeb(g, x + w - 2, y, RESCOM_SEB_SOLDIER_BAR, 1);
            if ((w - 4) > 0)
            {
                DrawSeb(g, x + 2, y, resCom_.seb[RESCOM_SEB_SOLDIER_BAR], resCom_.img, 2, 1000, 1000, w - 4, -1);
            }
        }
        if (!bg)
        {
            int gw = 0;
            if (max > 0)
            {
                gw = (value * (w - 4)) / max;
            }
            if (gw > 0)
            {
                int xx = x + 2;
                if (dir)
                {
                    xx = x + w - 2 - gw;
                }
                DrawSeb(g, xx, y + 2, resCom_.seb[RESCOM_SEB_SOLDIER_BAR], resCom_.img, 3, 1000, 1000, gw, -1);
            }
        }
    }

    /// <summary>
    /// Same layout and full-on-zero rule as DrawRankingGauge, with a single fill frame 3.
    /// </summary>
    public void DrawLifeGauge(Graphics g, int x, int y, int w, int value, int max)
    {
        if (max <= 0)
        {
            value = 1;
            max = 1;
        }
        value = Clamp(value, 0, max);
        int gw = 0;
        if (max > 0)
        {
            gw = (value * (w - 4)) / max;
        }
        resCom_.DrawSeb(g, x, y, RESCOM_SEB_LIFE_GAUGE, 0);
        resCom_.DrawSeb(g, x + w - 2, y, RESCOM_SEB_LIFE_GAUGE, 1);
        if ((w - 4) > 0)
        {
            DrawSeb(g, x + 2, y, resCom_.seb[RESCOM_SEB_LIFE_GAUGE], resCom_.img, 2, 1000, 1000, w - 4, -1);
        }
        if (gw > 0)
        {
            DrawSeb(g, x + 2, y + 1, resCom_.seb[RESCOM_SEB_LIFE_GAUGE], resCom_.img, 3, 1000, 1000, gw, -1);
        }
    }

    public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb)
    {
        DrawGauge(g, x, y, w, value, max, seb, 0, 1, 2, 3);
    }

    public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb, int fillFrame)
    {
        DrawGauge(g, x, y, w, value, max, seb, 0, 1, 2, fillFrame);
    }

    /// <summary>
    /// The cap widths come from the first sprite of the left and right frames, so caps of any width
    /// work, and the right cap is placed flush with x+w. For example, caps 3 wide, w 56, value 1
    /// and max 4 leave a 50-pixel middle and a 12-pixel fill, drawn one pixel down.
    /// </summary>
    public void DrawGauge(Graphics g, int x, int y, int w, int value, int max, Seb seb, int bgLeftFrame, int bgRightFrame, int bgMiddleFrame, int fillFrame)
    {
        if (max <= 0)
        {
            value = 1;
            max = 1;
        }
        int lw = seb.GetSprite(bgLeftFrame, 0)[4];
        int rw = seb.GetSprite(bgRightFrame, 0)[4];
        value = Clamp(value, 0, max);
        int gw = 0;
        if (max > 0)
        {
            gw = (value * (w - lw - rw)) / max;
        }
        ResourceManager res = seb.GetManager();
        seb.DrawFrame(g, x, y, res.img, bgLeftFrame, -1);
        seb.DrawFrame(g, x + w - rw, y, res.img, bgRightFrame, -1);
        if ((w - lw - rw) > 0)
        {
            DrawSeb(g, x + lw, y, seb, res.img, bgMiddleFrame, 1000, 1000, w - lw - rw, -1);
        }
        if (gw > 0)
        {
            DrawSeb(g, x + lw, y + 1, seb, res.img, fillFrame, 1000, 1000, gw, -1);
        }
    }

    /// <summary>
    /// Eases from v0 to v1 over the first half of length, then back from v1 to v0 over the
    /// remaining frames with edging negated, so the return mirrors the outward curve. For an odd
    /// length such as 11, the first half is 5 frames and the second 6.
    /// </summary>
    public static int Easing2(int v0, int v1, int length, int frame, int edging)
    {
        if (frame <= length / 2)
        {
            return Graph.Easing(v0, v1, length / 2, frame, edging);
        }
        return Graph.Easing(v1, v0, length - (length / 2), frame - (length / 2), -edging);
    }

    /// <summary>
    /// Remaps sprite-set IDs 26 to 29 by motion type. Types 0, 2, 3 and 4 map 26, 27, 28 and 29 to
    /// a base and the next three IDs (bases 22, 30, 34 and 38), while types 5 to 9 remap only 26
    /// and 27 (bases 42 to 50 in steps of 2). Any other type or ID is returned unchanged.
    /// </summary>
    public int GetEquipSeb(Character chara, int seb)
    {
        int type = chara.GetMotionType();
        switch (type)
        {
            case 0:
                if (seb == 27)
                {
                    return 23;
                }
                if (seb == 26)
                {
                    return 22;
                }
                if (seb == 29)
                {
                    return 25;
                }
                if (seb == 28)
                {
                    return 24;
                }
                break;
            case 2:
                if (seb == 27)
                {
                    return 31;
                }
                if (seb == 26)
                {
                    return 30;
                }
                if (seb == 29)
                {
                    return 33;
                }
                if (seb == 28)
                {
                    return 32;
                }
                break;
            case 3:
                if (seb == 27)
                {
                    return 35;
                }
                if (seb == 26)
                {
                    return 34;
                }
                if (seb == 29)
                {
                    return 37;
                }
                if (seb == 28)
                {
                    return 36;
                }
                break;
            case 4:
                if (seb == 27)
                {
                    return 39;
                }
                if (seb == 26)
                {
                    return 38;
                }
                if (seb == 29)
                {
                    return 41;
                }
                if (seb == 28)
                {
                    return 40;
                }
                break;
            case 5:
                if (seb == 27)
                {
                    return 43;
                }
                if (seb == 26)
                {
                    return 42;
                }
                break;
            case 6:
                if (seb == 27)
                {
                    return 45;
                }
                if (seb == 26)
                {
                    return 44;
                }
                break;
            case 7:
                if (seb == 27)
                {
                    return 47;
                }
                if (seb == 26)
                {
                    return 46;
                }
                break;
            case 8:
                if (seb == 27)
                {
                    return 49;
                }
                if (seb == 26)
                {
                    return 48;
                }
                break;
            case 9:
                if (seb == 27)
                {
                    return 51;
                }
                if (seb == 26)
                {
                    return 50;
                }
                break;
        }
        return seb;
    }

    /// <summary>
    /// The icon number is used directly as the frame of the common icon sprite set.
    /// </summary>
    public void DrawIcon(Graphics g, int x, int y, int icon)
    {
        resCom_.DrawSeb(g, x, y, RESCOM_SEB_ICON, icon);
    }

    public int GetNegotiationMax()
    {
        return 2;
    }

    /// <summary>
    /// Starts the march timer at zero with the lord's march time as its limit and sets the result
    /// fields to -1 and -99, so results from an earlier war do not carry over.
    /// </summary>
    public void StartWar(LordData lord)
    {
        warMarchTimeMax_ = lord.GetMarchTime();
        warMarchTime_ = 0;
        warLord_ = lord.id_;
        warResultLord_ = -1;
        warResult_ = -99;
        // Only lord types 2 and 4 reset SAVEI_ALONE_INDEPENDENT; GetBattleForceMax also groups
        // these two types together.
        if (lord.type_ == 2 || lord.type_ == 4)
        {
            save_.ints[SAVEI_ALONE_INDEPENDENT] = 0;
        }
    }

    /// <summary>
    /// The base limit depends on the enemy type, plus the bonus in SAVEI_WARENTRANT_ADD. Type 0 is
    /// fixed at 6 with no bonus. For example, a bonus of 2 gives 12 against type 5 and 6 by default.
    /// </summary>
    public int GetBattleForceMax(LordData enemy)
    {
        // A null enemy falls through to the default limit, as does any type other than 0, 2, 4 or
        // 5.
        if (enemy != null)
        {
            if (enemy.type_ == 2 || enemy.type_ == 4)
            {
                return 6 + save_.ints[SAVEI_WARENTRANT_ADD];
            }
            if (enemy.type_ == 0)
            {
                return 6;
            }
            if (enemy.type_ == 5)
            {
                return 10 + save_.ints[SAVEI_WARENTRANT_ADD];
            }
        }
        return 4 + save_.ints[SAVEI_WARENTRANT_ADD];
    }

    /// <summary>
    /// Grows the world-map grids so the current view is covered. The smallest column is taken from
    /// the view's top-left corner, the smallest row from its top-right, the largest column from its
    /// bottom-right and the largest row from its bottom-left; any overhang past an edge becomes
    /// padding on that side.
    /// </summary>
    public void WorldMapExpand()
    {
        int[] pos = GetWorldMapLocation(worldMapView_[0], worldMapView_[1]);
        int x0 = pos[0];
        pos = GetWorldMapLocation(worldMapView_[0] + worldMapView_[2], worldMapView_[1]);
        int y1 = pos[1];
        pos = GetWorldMapLocation(worldMapView_[0] + worldMapView_[2], worldMapView_[1] + worldMapView_[3]);
        int x2 = pos[0];
        pos = GetWorldMapLocation(worldMapView_[0], worldMapView_[1] + worldMapView_[3]);
        int y2 = pos[1];
        int xp0 = ClampMin(-x0, 0);
        // Width comes from row 0 only, so all rows are assumed to have the same length.
        int xp1 = ClampMin(x2 - (worldMap_[0].Length - 1), 0);
        int yp0 = ClampMin(-y1, 0);
        int yp1 = ClampMin(y2 - (worldMap_.Length - 1), 0);
        // The four grids are rebuilt at the padded size and the old data is copied in at offset
        // (xp0, yp0). For example, a view reaching two columns left of the map gives xp0 2, so
        // every old cell moves right by 2.
        int[][][] map = JTool.MakeArray<int[][][]>(yp0 + worldMap_.Length + yp1, xp0 + worldMap_[0].Length + xp1);
        int[][] mapLord = JTool.MakeArray<int[][]>(map.Length, map[0].Length);
        int[][] mapRoad = JTool.MakeArray<int[][]>(map.Length, map[0].Length);
        bool[][] mapMove = JTool.MakeArray<bool[][]>(map.Length, map[0].Length);
        // New cells start with no lord (-1). Road cells start at 0 and move flags at false, the
        // array defaults.
        ArrayInit(mapLord, -1);
        for (int yy = 0; yy < worldMap_.Length; yy++)
        {
            JSystem.Arraycopy(worldMap_[yy], 0, map[yp0 + yy], xp0, worldMap_[yy].Length);
            JSystem.Arraycopy(worldMapLord_[yy], 0, mapLord[yp0 + yy], xp0, worldMapLord_[yy].Length);
            JSystem.Arraycopy(worldMapMove_[yy], 0, mapMove[yp0 + yy], xp0, worldMapMove_[yy].Length);
            JSystem.Arraycopy(worldMapRoad_[yy], 0, mapRoad[yp0 + yy], xp0, worldMapRoad_[yy].Length);
        }
        worldMap_ = map;
        worldMapLord_ = mapLord;
        worldMapRoad_ = mapRoad;
        worldMapMove_ = mapMove;
        // Lord positions are grid coordinates, so they move by the same left and top padding;
        // lords without a position are skipped.
        for (int n = 0; n < lordData_.Length; n++)
        {
            LordData lord = lordData_[n];
            if (lord.position_ == null || lord.position_.Length == 0)
            {
                continue;
            }
            lord.position_[0] += xp0;
            lord.position_[1] += yp0;
        }
        WorldMapViewUpdate();
        int wx, wy;
        for (wy = 0; wy < worldMap_.Length; wy++)
        {
            for (wx = 0; wx < worldMap_[wy].Length; wx++)
            {
                // Only the new padding cells are still null; old cells were copied in and keep
                // their chips.
                if (worldMap_[wy][wx] != null)
                {
                    continue;
                }
                worldMap_[wy][wx] = new int[2];
                worldMap_[wy][wx][0] = -1;
                worldMap_[wy][wx][1] = -1;
                int[] pos2 = GetIsometric(wx, wy, WORLDMAP_STEP_X, WORLDMAP_STEP_Y);
                int xx = pos2[0];
                int yy = pos2[1];
                // A new cell gets chip 8 only if its 20x30 box near its isometric point overlaps
                // the view; the rest keep -1, which WorldMapSeaUpdate treats as empty.
                if (!KairoMath.CheckHitRect(worldMapView_[0], worldMapView_[1], worldMapView_[2], worldMapView_[3], xx, yy - 20, 20, 30))
                {
                    continue;
                }
                worldMap_[wy][wx][0] = 8;
            }
        }
    }

    /// <summary>
    /// Shades sea by distance from land. The first pass turns every chip flagged WORLDCHIPFLAG_SEA
    /// into 11. The later passes relabel 11 cells as 8, 9 or 10 by their neighbours.
    /// </summary>
    public void WorldMapSeaUpdate()
    {
        int wx;
        int wy;
        for (wy = 0; wy < worldMap_.Length; wy++)
        {
            for (wx = 0; wx < worldMap_[wy].Length; wx++)
            {
                int chip = worldMap_[wy][wx][0];
                // -1 is tested first because it cannot index WORLDCHIPINFO.
                if (chip == -1 || !BitUtil.Check(WORLDCHIPINFO[chip][1], WORLDCHIPFLAG_SEA))
                {
                    continue;
                }
                worldMap_[wy][wx][0] = 11;
            }
        }
        // Pass 8 labels 11-cells next to any chip whose WORLDCHIPINFO[..][0] is above 0; pass 9
        // labels 11-cells next to an 8, and pass 10 those next to a 9. Passes 9 and 10 match only
        // neighbours equal to n-1, so cells relabelled during a pass do not spread that pass's
        // label further; each of those passes adds one ring. A sea cell two steps from land stays
        // 11 in pass 8 and becomes 9 in pass 9.
        for (int n = 8; n < 11; n++)
        {
            for (int n2 = 0; n2 < worldMap_.Length; n2++)
            {
                for (int n3 = 0; n3 < worldMap_[n2].Length; n3++)
                {
                    int chip = worldMap_[n2][n3][0];
                    if (chip != 11)
                    {
                        continue;
                    }
                    for (int direction = 0; direction < DIRECT1.Length; direction++)
                    {
                        wx = n3 + DIRECT1[direction][0];
                        wy = n2 + DIRECT1[direction][1];
                        // The bounds check uses the width of row 0, and -1 neighbours are ignored,
                        // so empty padding never counts as land.
                        if (wx < 0 || wy < 0 || worldMap_[0].Length <= wx || worldMap_.Length <= wy || worldMap_[wy][wx][0] == -1)
                        {
                            continue;
                        }
                        bool touch = false;
                        if (n == 8)
                        {
                            if (WORLDCHIPINFO[worldMap_[wy][wx][0]][0] > 0)
                            {
                                touch = true;
                            }
                        }
                        else if (worldMap_[wy][wx][0] == n - 1)
                        {
                            touch = true;
                        }
                        if (touch)
                        {
                            worldMap_[n2][n3][0] = n;
                            // One touching neighbour is enough, so the direction scan stops at the
                            // first match.
                            break;
                        }
                    }
                }
            }
        }
    }
}
}
