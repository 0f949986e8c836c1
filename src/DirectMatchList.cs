/*
 * Holds a list of DirectMatch records under one List property.
 */
using System.Collections.Generic;

public class DirectMatchList
{
	public List<DirectMatch> List { get; set; }
}
