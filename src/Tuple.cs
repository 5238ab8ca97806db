/*
 * Minimal two- and three-item tuples with settable A, B and C. The three-item type derives from
 * the two-item one, so it can be passed wherever a Tuple<T1, T2> is expected.
 */
using System;

public class Tuple
{
    public static Tuple<T1, T2> Create<T1, T2>(T1 a, T2 b)
    {
        return new Tuple<T1, T2>(a, b);
    }

    public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 a, T2 b, T3 c)
    {
        return new Tuple<T1, T2, T3>(a, b, c);
    }
}

public class Tuple<T1, T2>
{
    public Tuple(T1 a, T2 b)
    {
        A = a;
        B = b;
    }

    public T1 A { get; set; }
    public T2 B { get; set; }
}

public class Tuple<T1, T2, T3> : Tuple<T1, T2>
{
    public Tuple(T1 a, T2 b, T3 c)
        : base(a, b)
    {
        C = c;
    }
    
    public T3 C { get; set; }
}
