// Stand-in for the NativeShare plug-in: Share prints what the phone's share sheet would get (files
// and text) and keeps the share in HostShares (cleared on Host.WorldReset).
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    static readonly List<NativeShare> shares = new List<NativeShare>();
    readonly List<string> files = new List<string>();

    static NativeShare()
    {
        Host.WorldReset += shares.Clear;
    }

    public static IReadOnlyList<NativeShare> HostShares => shares;
    public IReadOnlyList<string> HostFiles => files;
    public string HostText { get; private set; }

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetText(string text)
    {
        HostText = text;
        return this;
    }

    public void Share()
    {
        shares.Add(this);
        Debug.Log("[Share] files: " + string.Join(", ", files) + "; text: " + HostText);
    }
}
