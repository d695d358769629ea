// Shared by the five admin report pages. The page's form (id "reportForm") is posted to its
// Get...Report action; the reply is { success, data } or { hasErrors, message }.
// opts.rows(data) gives the rows, opts.columns the [heading, field, kind] of each column
// (kind "date" or "datetime" for the "/Date(ms)/" values), opts.totals(data, rows) the cells of
// the totals row.
function reportPage(opts) {
    var form = document.getElementById("reportForm");
    var result = document.getElementById("reportResult");
    var message = document.getElementById("reportMessage");

    // "Select all" and "Clear" buttons for each multiple choice list.
    Array.prototype.forEach.call(form.querySelectorAll("select[multiple]"), function (list) {
        [["Select all", true], ["Clear", false]].forEach(function (b) {
            var button = document.createElement("button");
            button.type = "button";
            button.textContent = b[0];
            button.onclick = function () {
                Array.prototype.forEach.call(list.options, function (o) { o.selected = b[1]; });
            };
            list.parentNode.appendChild(button);
        });
    });

    function show(text) {
        // Model-state messages arrive as a list of texts ending in "<br>"; shown as text lines.
        var lines = [].concat(text || []).join("<br>").split("<br>").filter(function (s) { return s; });
        message.textContent = lines.join("\n");
    }

    function cell(value, kind) {
        var m = /\/Date\((-?\d+)\)\//.exec(value);
        if (m) {
            var d = new Date(parseInt(m[1], 10));
            var two = function (n) { return (n < 10 ? "0" : "") + n; };
            value = d.getFullYear() + "-" + two(d.getMonth() + 1) + "-" + two(d.getDate());
            if (kind === "datetime") value += " " + two(d.getHours()) + ":" + two(d.getMinutes());
        }
        return value === null || value === undefined ? "" : String(value);
    }

    function addRow(parent, cells, tag) {
        var tr = document.createElement("tr");
        cells.forEach(function (c) {
            var td = document.createElement(tag);
            td.textContent = c;
            tr.appendChild(td);
        });
        parent.appendChild(tr);
    }

    function draw(data) {
        var rows = opts.rows(data) || [];
        if (rows.length === 0) {
            result.textContent = "No rows match these filters.";
            return;
        }
        var table = document.createElement("table");
        table.border = 1;
        table.cellPadding = 4;
        addRow(table.createTHead(), opts.columns.map(function (c) { return c[0]; }), "th");
        var body = table.createTBody();
        rows.forEach(function (r) {
            addRow(body, opts.columns.map(function (c) { return cell(r[c[1]], c[2]); }), "td");
        });
        addRow(table.createTFoot(), opts.totals(data, rows).map(function (c) { return cell(c); }), "th");
        result.appendChild(table);
    }

    form.addEventListener("submit", function (e) {
        e.preventDefault();
        var button = form.querySelector("button[type=submit]");
        button.disabled = true;
        message.textContent = "";
        result.textContent = "Loading...";
        fetch(form.action, { method: "POST", credentials: "same-origin", body: new URLSearchParams(new FormData(form)) })
            .then(function (r) {
                if (!r.ok) throw new Error("HTTP " + r.status);
                return r.json();
            })
            .then(function (reply) {
                result.textContent = "";
                if (reply.hasErrors) show(reply.message);
                else draw(reply.data);
            })
            .catch(function () {
                result.textContent = "";
                show(form.getAttribute("data-load-error"));
            })
            .then(function () { button.disabled = false; });
    });
}
