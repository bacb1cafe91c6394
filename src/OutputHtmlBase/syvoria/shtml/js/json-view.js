// Shows the JSON file of this page's own name (x.html -> x.json, beside it) as nested tables.
// Texts are shown as the HTML that the program writes (it builds <br> markup itself); a text that
// names an .html page becomes a link to it.
function jsonView(value) {
    if (value === null || value === undefined) return document.createTextNode('');
    if (typeof value !== 'object') {
        var span = document.createElement('span'), text = String(value);
        span.innerHTML = /\.html(#.*)?$/.test(text) ? '<a href="' + text + '">' + text + '</a>' : text;
        return span;
    }
    var table = document.createElement('table');
    if (Array.isArray(value) && value.length && value.every(function (r) { return r && typeof r === 'object' && !Array.isArray(r); })) {
        var keys = Object.keys(value[0]), head = table.insertRow();
        keys.forEach(function (k) { head.appendChild(document.createElement('th')).textContent = k; });
        value.forEach(function (r) { var row = table.insertRow(); keys.forEach(function (k) { row.insertCell().appendChild(jsonView(r[k])); }); });
    } else {
        Object.keys(value).forEach(function (k) {
            var row = table.insertRow();
            row.appendChild(document.createElement('th')).textContent = k;
            row.insertCell().appendChild(jsonView(value[k]));
        });
    }
    return table;
}
document.addEventListener('DOMContentLoaded', function () {
    var url = location.pathname.replace(/\.html$/, '.json') + '?' + Date.now();
    fetch(url).then(function (r) { return r.json(); }).then(function (data) {
        document.getElementById('content').appendChild(jsonView(data));
    }).catch(function (e) { document.getElementById('content').textContent = url + ': ' + e; });
});
