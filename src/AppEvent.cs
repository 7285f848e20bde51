/// <summary>
/// Event payloads identified by a type string; the subclasses add one value, an array, a list or
/// two values, each defaulting to default or null when left out.
/// </summary>
public class AppEvent
{
    public AppEvent(string type)
    {
        this.type = type;
    }

    public string type { get; protected set; }
}

public class AppEvent<T> : AppEvent
{
    public AppEvent(string type, T data = default(T)) : base(type)
    {
        this.data = data;
    }

    public T data { get; protected set; }
}

public class AppArrayEvent<T> : AppEvent
{
    public AppArrayEvent(string type, T[] data = null) : base(type)
    {
        this.data = data;
    }

    public T[] data { get; protected set; }
}

public class AppListEvent<T> : AppEvent
{
    public AppListEvent(string type, System.Collections.Generic.List<T> data = null) : base(type)
    {
        this.data = data;
    }

    public System.Collections.Generic.List<T> data { get; protected set; }
}

/// <summary>
/// Carries two values of possibly different types as first and second; the setters are protected,
/// so only subclasses can change them after construction.
/// </summary>
public class AppEvent<T, U> : AppEvent
{
    public AppEvent(string type, T first = default(T), U second = default(U)) : base(type)
    {
        this.first = first;
        this.second = second;
    }

    public T first { get; protected set; }
    public U second { get; protected set; }
}
