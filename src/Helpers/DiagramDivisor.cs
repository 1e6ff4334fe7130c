/*
 * Lays out diagram cells as Sector objects, either for a workflow's states and transitions or for
 * a page group's pages and the transitions started by widget buttons. Both layouts number the
 * nodes by list order and put one node per column on row 0. Each transition then becomes a sector
 * at its leftmost column, with a signed Span and a row chosen by greedy interval packing.
 * Self-loops get row -1 and never block other cells. The workflow-only overload just forwards
 * workflow.Transitions; the other two overloads each carry their own copy of the sort-and-pack
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrodex.App.Model.Helpers
{
    public class DiagramDivisor
    {
        public IList<Sector> Divide(Workflow workflow, string? image = null)
        {
            return Divide(workflow, workflow.Transitions, image);
        }

        public IList<Sector> Divide(WorkflowGroupMetadata group)
        {
            var sectors = new List<Sector>();
            // Maps each page to its column. A transition that opens a page not in group.Pages
            // makes the later pageNr lookup throw KeyNotFoundException, and the same Page instance
            // listed twice makes Add throw.
            var pageNr = new Dictionary<Page, int>();

            for (int i = 0; i < group.Pages.Count; i++)
            {
                pageNr.Add(group.Pages[i], i);

                // add pages to sectors
                sectors.Add(new Sector
                {
                    X = i,
                    Y = 0,
                    Type = SectorType.Page,
                    Text = group.Pages[i].Title,
                    Page = group.Pages[i],
                    NextPage = (i + 1 < group.Pages.Count ? group.Pages[i + 1] : null)
                });
            }

            // get all widget transitions
            var widgetTransitions = group.Pages.SelectMany(p =>
                p.GetWidgets().SelectMany(w =>
                    w.Widget.Buttons.SelectMany(b =>
                        b.GetGroupTransitions().Select(t =>
                            new { Page = p, Widget = w, Button = b, Transition = t }
                        )
                    )
                )
            )
            // get target pages
            .Select(x => new
            {
                Page = x.Page,
                Widget = x.Widget,
                Button = x.Button,
                Transition = x.Transition,
                FromStateNr = pageNr[x.Page],
                NextPage = x.Transition.Tasks
                                .OfType<OpenPageTask>()
                                .MinBy(op => !string.IsNullOrWhiteSpace(op.Expression))?.Page
            })
            // create sector values
            .Select(x => new
            {
                Page = x.Page,
                Widget = x.Widget,
                Button = x.Button,
                FromStateNr = x.FromStateNr,
                Transition = x.Transition,
                NextPage = x.NextPage,
                ToStateNr = x.NextPage == null ? x.FromStateNr : pageNr[x.NextPage]
            })
            // get min and max values
            .Select(x => new
            {
                Page = x.Page,
                Widget = x.Widget,
                Button = x.Button,
                FromStateNr = x.FromStateNr,
                Transition = x.Transition,
                NextPage = x.NextPage,
                ToStateNr = x.ToStateNr,
                MinAndMax = new int[] { x.FromStateNr, x.ToStateNr }
            })
            .Select(x => new
            {
                Page = x.Page,
                Widget = x.Widget,
                Button = x.Button,
                FromStateNr = x.FromStateNr,
                Transition = x.Transition,
                NextPage = x.NextPage,
                ToStateNr = x.ToStateNr,
                MinAndMax = x.MinAndMax,
                Start = x.MinAndMax.Min(),
                End = x.MinAndMax.Max()
            })
            // calculate lengths
            .Select(x => new
            {
                Page = x.Page,
                Widget = x.Widget,
                Button = x.Button,
                FromStateNr = x.FromStateNr,
                Transition = x.Transition,
                NextPage = x.NextPage,
                ToStateNr = x.ToStateNr,
                MinAndMax = x.MinAndMax,
                Start = x.Start,
                End = x.End,
                Length = x.End - x.Start,
                RowSpan = x.ToStateNr - x.FromStateNr
            })
            .OrderBy(x => x.Length != 0)
            .ThenBy(x => x.Length != 1)
            .ThenBy(x => x.RowSpan < 0)
            .ThenBy(x => x.Start)
            .ToList();

            // set positions of each row
            var YRows = new Dictionary<int, List<(int Start, int End)>>();

            // Each widgetTransitions entry targets the Page of an OpenPageTask in its transition.
            // MinBy on a bool key prefers a task whose Expression is blank. With no OpenPageTask
            // at all, ToStateNr equals FromStateNr, so the entry becomes a length-0 self-loop.
            var y = 0;
            // Each pass opens row y and tries every remaining transition in sorted order. From row
            // 1 on, the first one always fits the empty row, so the loop ends even when row 0
            // takes nothing.
            while (widgetTransitions.Any())
            {
                YRows[y] = new List<(int Start, int End)>();
                // find matching sectors on same row and move found matches to new row
                foreach (var tran in widgetTransitions.ToList())
                {
                    // if any "tran" is between the start and the end
                    if (!YRows[y].Any(x => x.End > tran.Start && x.Start <= tran.End))
                    {
                        // Row 0 takes only lengths 0 and 1, that is self-loops and links between
                        // neighbouring pages.
                        if (y == 0
                            && tran.Length > 1)
                        {
                            continue;
                        }

                        var yf = tran.Length == 0 ? -1 : y;

                        if (yf >= 0)
                        {
                            YRows[y].Add((tran.Start, tran.End));
                        }

                        // A WidgetLoadButton is labelled with the widget name and the button
                        // title, so widget Orders with title More gives Orders More; other buttons
                        // use the transition's name.
                        var text = tran.Button is WidgetLoadButton lb
                            ? $"{tran.Widget.Widget.Name} {lb.Title}"
                            : tran.Transition.TransitionName;

                        sectors.Add(new Sector
                        {
                            Span = tran.RowSpan,
                            X = tran.Start,
                            Y = yf,
                            Page = tran.Page,
                            Widget = tran.Widget,
                            Text = text,
                            Type = SectorType.GroupTransition,
                            GroupTransition = tran.Transition
                        });

                        // Removing inside the loop works because foreach walks a ToList copy.
                        widgetTransitions.Remove(tran);
                    }
                }

                y++;
            }

            // The list is empty only when group.Pages is empty, since every page adds a sector; a
            // default Item sector keeps the result non-empty.
            if (!sectors.Any())
            {
                sectors.Add(new Sector
                {
                    Type = SectorType.Item,
                });
            }

            return sectors;
        }

        public IList<Sector> Divide(Workflow workflow, IList<Transition> transitionsList, string? image = null)
        {
            // Column 0 holds an Item sector that carries the optional image as Text, ahead of the
            // first state.
            var sectors = new List<Sector>
                    {
                        new()
                        {
                            X = 0,
                            Y = 0,
                            Type = SectorType.Item,
                            NextState = workflow.States.FirstOrDefault(),
                            Text = image
                        },
                    };

            var stateNr = new Dictionary<State, int>();
            // A fresh State keyed to column 0. Transitions whose FromState or ToState is null, or
            // whose GetState returns null, map to it. Any other state must be in workflow.States,
            // or the lookup throws KeyNotFoundException.
            var defaultState = new State();

            stateNr.Add(defaultState, 0);

            for (int i = 0; i < workflow.States.Count; i++)
            {
                stateNr.Add(workflow.States[i], i + 1);

                sectors.Add(new Sector
                {
                    X = i + 1,
                    Y = 0,
                    Type = SectorType.State,
                    Text = workflow.States[i].Name,
                    State = workflow.States[i],
                    NextState = (i + 1 < workflow.States.Count ? workflow.States[i + 1] : null),
                });
            }

            // RowSpan is the signed value To minus From. Bool keys sort false first, so self-loops
            // come first, then neighbour links, forward before backward, then by Start. Example
            // with states A, B, C at columns 1 to 3: B to B, entry to A (0,1), A to B (1,2), then
            // C to A (Start 1, Length 2, RowSpan -2).
            var stateTransitions = transitionsList
                .Select(x => new { FromStateNr = stateNr[x.FromState?.GetState() ?? defaultState], ToStateNr = stateNr[x.ToState?.GetState() ?? defaultState], Transition = x })
                .Select(x => new { FromStateNr = x.FromStateNr, ToStateNr = x.ToStateNr, Transition = x.Transition, MinAndMax = new int[] { x.FromStateNr, x.ToStateNr } })
                .Select(x => new { FromStateNr = x.FromStateNr, ToStateNr = x.ToStateNr, Transition = x.Transition, Start = x.MinAndMax.Min(), End = x.MinAndMax.Max() })
                .Select(x => new { FromStateNr = x.FromStateNr, ToStateNr = x.ToStateNr, Transition = x.Transition, Start = x.Start, End = x.End, Length = x.End - x.Start, RowSpan = x.ToStateNr - x.FromStateNr })
                .OrderBy(x => x.Length != 0)
                .ThenBy(x => x.Length != 1)
                .ThenBy(x => x.RowSpan < 0)
                .ThenBy(x => x.Start)
                .ToList();

            var YRows = new Dictionary<int, List<(int Start, int End)>>();

            var y = 0;
            // Continuing the example, row 0 gives B to B Y -1 and stores (0,1). (1,2) also fits,
            // because End > Start fails for 1 > 1. C to A is skipped there and lands in row 1 with
            // X 1 and Span -2. The test is one-sided: with (1,2) stored, (0,1) would not fit.
            while (stateTransitions.Any())
            {
                YRows[y] = new List<(int Start, int End)>();
                // find matching sectors on same row and move found matches to new row
                foreach (var tran in stateTransitions.ToList())
                {
                    // if any "tran" is between the start and the end
                    if (!YRows[y].Any(x => x.End > tran.Start && x.Start <= tran.End))
                    {
                        // jump if first iteration and length is not drawable
                        if (y == 0 && tran.Length > 1)
                        {
                            continue;
                        }

                        var yf = tran.Length == 0 ? -1 : y;

                        if (yf >= 0)
                        {
                            YRows[y].Add((tran.Start, tran.End));
                        }

                        sectors.Add(new Sector
                        {
                            Span = tran.RowSpan,
                            X = tran.Start,
                            Y = yf,
                            Text = tran.Transition.Name,
                            Type = SectorType.Transition,
                            Transition = tran.Transition
                        });

                        stateTransitions.Remove(tran);
                    }
                }

                y++;
            }

            // Order of the result: the Item sector, then the states by column, then the
            // transitions in placement order.
            return sectors;
        }
    }
}
