/*
 * Empty public class that declares no members of its own.
 */
using Braveren.AppFramework;

public class TypeB
{
}
