/*
 * Plain class holding one static string set, shared by all instances.
 */
using System.Collections.Generic;

public class CPSNGameIntent
{
    static HashSet<string> psnActivites = new HashSet<string>();
}
