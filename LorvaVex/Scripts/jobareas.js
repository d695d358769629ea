// Shared by the five Admin/JobAreas/Manage... pages. Each page calls jobAreas.init({...}) with:
//   prefix     the bound model's item name ("Continent", "Brand", "Level", "Workarea", "Function")
//   idField, nameField   the item's id and name properties
//   listUrl    the Get... action; listKey names the list inside its reply when the reply is an object
//   typeField  (work areas) the item's type property, shown in the list and posted with the item
//   areaUrl    (functions) GetFunctionAreaData; the form's checkboxes ContinentList, BrandList and
//              LevelList are posted comma-joined and filled from it on Edit
//   loadError  the text shown when a list cannot be loaded
// The form is the page's _AddEdit... partial inside #jaFormArea; a reply that is not JSON is that
// partial again with its validation messages and replaces the form.
var jobAreas = (function () {
    // In the order of the JobAreas enumeration: area type 1 continents, 2 brands, 3 levels.
    var cfg, blank, areaLists = ["ContinentList", "BrandList", "LevelList"];

    function byId(id) { return document.getElementById(id); }
    function form() { return byId("jaForm"); }
    function say(text) { byId("jaMessage").textContent = text || ""; }

    function send(method, url, fields, done) {
        var x = new XMLHttpRequest(), body = null;
        x.open(method, url);
        if (fields) {
            body = Object.keys(fields).map(function (k) {
                return encodeURIComponent(k) + "=" + encodeURIComponent(fields[k]);
            }).join("&");
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        }
        x.onload = function () {
            var json = null;
            if ((x.getResponseHeader("Content-Type") || "").indexOf("json") >= 0) {
                try { json = JSON.parse(x.responseText); } catch (e) { json = null; }
            }
            done(json, x);
        };
        x.onerror = function () { say(cfg.loadError); };
        x.send(body);
    }

    function cell(row, text) {
        var td = row.insertCell(-1);
        td.textContent = text;
        return td;
    }

    function button(td, text, handler, disabled, title) {
        var b = document.createElement("button");
        b.type = "button";
        b.textContent = text;
        b.disabled = !!disabled;
        if (title) b.title = title;
        b.onclick = handler;
        td.appendChild(b);
        td.appendChild(document.createTextNode(" "));
    }

    function load() {
        send("GET", cfg.listUrl, null, function (json) {
            var list = json && cfg.listKey ? json[cfg.listKey] : json;
            var body = byId("jaList").tBodies[0];
            body.innerHTML = "";
            if (!list) { say(cfg.loadError); return; }
            list.forEach(function (item) {
                var row = body.insertRow(-1), td;
                cell(row, item[cfg.nameField]);
                if (cfg.typeField) cell(row, item[cfg.typeField]);
                cell(row, item.Archived ? "Archived" : "Active");
                cell(row, item.HasDependencies ? "Yes" : "No");
                td = row.insertCell(-1);
                button(td, "Edit", function () { edit(item); });
                button(td, item.Archived ? "Unarchive" : "Archive", function () {
                    save(item.Archived ? "unarchive" : "archive", itemFields(item, !item.Archived));
                });
                button(td, "Delete", function () {
                    if (window.confirm("Delete \"" + item[cfg.nameField] + "\"?")) save("delete", itemFields(item, item.Archived));
                }, item.HasDependencies, item.HasDependencies ? "In use: archive it instead" : "");
            });
            if (!list.length) cell(body.insertRow(-1), "No items yet.").colSpan = cfg.typeField ? 5 : 4;
        });
    }

    // The fields of one listed item as the bound model names them.
    function itemFields(item, archived) {
        var f = {}, p = cfg.prefix + ".";
        f[p + cfg.idField] = item[cfg.idField];
        f[p + cfg.nameField] = item[cfg.nameField];
        f[p + "Archived"] = archived ? "true" : "false";
        if (cfg.typeField) f[p + cfg.typeField] = item[cfg.typeField];
        return f;
    }

    // The fields of the form; checked boxes of one name are joined with commas.
    function formFields() {
        var f = {}, els = form().elements, i, el;
        for (i = 0; i < els.length; i++) {
            el = els[i];
            if (!el.name) continue;
            if (el.type === "checkbox") {
                if (el.checked) f[el.name] = f[el.name] ? f[el.name] + "," + el.value : el.value;
            } else {
                f[el.name] = el.value;
            }
        }
        return f;
    }

    function save(action, fields) {
        fields.action = action;
        send("POST", form().getAttribute("action"), fields, function (json, x) {
            if (json) {
                say(json.message || json.error);
                reset();
                load();
            } else if (x.status !== 200) {
                say("The change could not be saved (error " + x.status + ").");
            } else if (/<html/i.test(x.responseText)) {
                window.location.href = x.responseURL; // signed out: the reply is the home page
            } else {
                byId("jaFormArea").innerHTML = x.responseText;
                say("");
            }
        });
    }

    function field(name) { return form().elements[cfg.prefix + "." + name]; }

    function setChecks(name, ids) {
        var els = form().elements, i;
        for (i = 0; i < els.length; i++) {
            if (els[i].name === name) els[i].checked = ids.indexOf(parseInt(els[i].value, 10)) >= 0;
        }
    }

    // Puts back the empty form the page came with, without old validation messages.
    function reset() {
        byId("jaFormArea").innerHTML = blank;
    }

    function edit(item) {
        reset();
        field(cfg.idField).value = item[cfg.idField];
        field(cfg.nameField).value = item[cfg.nameField];
        if (cfg.typeField) {
            field(cfg.typeField).value = item[cfg.typeField];
            field(cfg.typeField).disabled = true;
        }
        byId("jaFormTitle").textContent = "Edit";
        if (cfg.areaUrl) {
            areaLists.forEach(function (name, i) {
                var url = cfg.areaUrl + "?areaType=" + (i + 1) + "&functionId=" + item[cfg.idField];
                send("GET", url, null, function (json) {
                    if (json && json.success) setChecks(name, json.data);
                    else say(json ? json.error : cfg.loadError);
                });
            });
        }
        field(cfg.nameField).focus();
    }

    function init(options) {
        cfg = options;
        blank = byId("jaFormArea").innerHTML;
        byId("jaFormArea").addEventListener("submit", function (e) {
            e.preventDefault();
            save(parseInt(field(cfg.idField).value, 10) > 0 ? "edit" : "add", formFields());
        });
        byId("jaFormArea").addEventListener("click", function (e) {
            if (e.target.getAttribute("data-ja") === "new") { reset(); say(""); }
        });
        load();
    }

    return { init: init };
})();
